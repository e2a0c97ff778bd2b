using System;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.Interfaces;

namespace IPoint.Commons.UI.BaseWindows
{
    /// <summary>Base of the screens that edit one entity (its typed forms come with the edit screens).</summary>
    public abstract partial class EntityEditForm : CasoUso
    {
        protected EntityEditForm(IIPointApp app) : base(app) { }

        /// <summary>Shows the entity without letting it be changed.</summary>
        public bool IsReadOnly { get; set; }

        /// <summary>The entity being edited; the main window uses it to find a form already open for it.</summary>
        public abstract ISTEntity EditedEntity { get; }

        /// <summary>Shows the entity with this key or, for null, a new one; false when cancelled.</summary>
        public abstract bool Select<TS>(long? id, IPoint.Commons.Utils.WaitCursorHelper wait) where TS : ISTEntity;

        /// <summary>Raised when an edit form created, saved or removed an entity.</summary>
        public static event EventHandler<EntityNotifiedEventArgs> EntityNotified;

        protected static void RaiseEntityNotified(EntityEditForm sender, EntityNotifiedEventArgs e) => EntityNotified?.Invoke(sender, e);
    }

    public class EntityNotifiedEventArgs : EventArgs
    {
        public EntityNotifiedEventArgs(object entity, bool isCreation, bool isRemoval)
        {
            Entity = entity;
            IsCreation = isCreation;
            IsRemoval = isRemoval;
        }

        public object Entity { get; }
        public bool IsCreation { get; }
        public bool IsRemoval { get; }
    }
}
