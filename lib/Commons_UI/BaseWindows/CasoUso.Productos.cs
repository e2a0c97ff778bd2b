using System;
using System.Linq.Expressions;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        /// <summary>Whether the user's edits mark the screen as modified (false for screens that only show data).</summary>
        public bool IsModificationControlEnabled { get; set; } = true;

        /// <summary>Raises the change of the screen property read by the lambda (x => x.Prop).</summary>
        public void RaisePropertyChanged<TSender>(TSender sender, Expression<Func<TSender, object>> property) =>
            RaisePropertyChanged<TSender, object>(sender, property);
    }
}
