/*
 * A small publisher: observers register through Add and Delete, and Send calls each registered
 * Update with CLIENT_CHANGED_OBSERVER. A boolean flag is kept next to it for callers to read and
 * set; Send does not read or change it.
 */
using DataTypes.Enums;
using System;

namespace MVVM.Observer
{
    public class CurrentClientChanged
    {
        public bool GetClientChanged { get { return _clientChanged; } set { _clientChanged = value; } }

        #region FIELDS
        private bool _clientChanged;
        #endregion

        #region DELEGATES
        private delegate void StatusUpdate(OBSERVER en);
        #endregion

        #region EVENTS
        private event StatusUpdate OnStatusUpdate;
        #endregion

        #region METHODS
        public void Add(IObserver<OBSERVER> o)
        {
            // Registering the same observer twice makes Send call it twice, and each Delete
            // removes one registration.
            OnStatusUpdate += o.Update;
        }

        public void Delete(IObserver<OBSERVER> o)
        {
            OnStatusUpdate -= o.Update;
        }

        public void Send()
        {
            // Does nothing when no observer is registered.
            OnStatusUpdate?.Invoke(OBSERVER.CLIENT_CHANGED_OBSERVER);
        }
        #endregion
    }
}
