/*
 * Holds the currently selected test and, when Send is called, notifies registered observers with
 * CURRENT_TEST_OBSERVER. Assigning GetTestSelected raises nothing by itself, so a new selection is
 * announced only by an explicit Send afterwards.
 */
using DataTypes.Enums;
using Domain.Client;
using System;

namespace MVVM.Observer
{
    public class CurrentTestSelected
    {
        public Test GetTestSelected { get { return _testSelected; } set { _testSelected = value; } }

        #region FIELDS
        /// <summary>
        /// Starts as an empty Test rather than null, so readers get an object before any selection
        /// is made.
        /// </summary>
        private Test _testSelected = new Test();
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
            OnStatusUpdate += o.Update;
        }

        public void Delete(IObserver<OBSERVER> o)
        {
            OnStatusUpdate -= o.Update;
        }

        public void Send()
        {
            OnStatusUpdate?.Invoke(OBSERVER.CURRENT_TEST_OBSERVER);
        }
        #endregion
    }
}
