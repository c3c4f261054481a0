// Stand-in for the shared controls library's undo history (C1.WPF.UndoStack): saves states that a derived class
// takes and applies. Saving clears the redo history; states saved while one is being applied are ignored, so that
// applying a state does not record itself.
using System.Collections.Generic;

namespace C1.WPF
{
    /// <summary>
    /// An undo and redo history of states.
    /// </summary>
    public abstract class UndoStack
    {
        readonly Stack<object> _undo = new Stack<object>();
        readonly Stack<object> _redo = new Stack<object>();
        bool _applying;

        /// <summary>Gets whether there is a state to go back to.</summary>
        public bool CanUndo
        {
            get { return _undo.Count > 0; }
        }

        /// <summary>Gets whether there is an undone state to go forward to.</summary>
        public bool CanRedo
        {
            get { return _redo.Count > 0; }
        }

        /// <summary>Gets the state to save.</summary>
        public abstract object GetCurrentState();

        /// <summary>Restores a saved state.</summary>
        public abstract void ApplySavedState(object state);

        /// <summary>
        /// Saves the current state before a change and clears the redo history.
        /// </summary>
        public virtual void SaveState()
        {
            if (_applying)
                return;
            _undo.Push(GetCurrentState());
            _redo.Clear();
        }

        /// <summary>
        /// Goes back to the last saved state.
        /// </summary>
        public virtual void Undo()
        {
            if (CanUndo)
                Move(_undo, _redo);
        }

        /// <summary>
        /// Goes forward to the last undone state.
        /// </summary>
        public virtual void Redo()
        {
            if (CanRedo)
                Move(_redo, _undo);
        }

        /// <summary>
        /// Drops the whole history.
        /// </summary>
        public virtual void Clear()
        {
            _undo.Clear();
            _redo.Clear();
        }

        void Move(Stack<object> from, Stack<object> to)
        {
            to.Push(GetCurrentState());
            _applying = true;
            try
            {
                ApplySavedState(from.Pop());
            }
            finally
            {
                _applying = false;
            }
        }
    }
}
