/*
 * Holds the currently selected tree and, when Send is called, notifies registered observers with
 * CURRENT_TREE_OBSERVER. Assigning GetTreeSelected raises nothing by itself, so a new selection is
 * announced only by an explicit Send afterwards.
 */
using DataTypes.Enums;
using Domain.Client;
using System;

namespace MVVM.Observer
{
    public class CurrentTreeSelected
    {
        public Tree GetTreeSelected { get { return _treeSelected; } set { _treeSelected = value; } }

        #region FIELDS
        /// <summary>
        /// Starts as an empty Tree rather than null, so readers get an object before any selection
        /// is made.
        /// </summary>
        private Tree _treeSelected = new Tree();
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
            OnStatusUpdate?.Invoke(OBSERVER.CURRENT_TREE_OBSERVER);
        }
        #endregion
    }
}
