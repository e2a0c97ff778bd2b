using System;
using System.Linq.Expressions;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        public void RaisePropertyChanged<TSender>(TSender sender, Expression<Func<TSender, object>> property) =>
            RaisePropertyChanged(FirstMember(property.Body));

        /// <summary>Saves the screen; false when it was not saved.</summary>
        public bool Save(bool closing, IPoint.Commons.Utils.WaitCursorHelper wait) => DoSave(closing, wait);
    }
}
