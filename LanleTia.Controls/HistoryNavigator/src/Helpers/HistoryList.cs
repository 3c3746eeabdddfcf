using System.Collections.Generic;

namespace LanleTia.Controls.HistoryNavigator.Helpers
{
    /// <summary>
    /// The back and forward stacks around the current item, with the rules the history items
    /// set: invalid items are dropped, refused moves leave everything as it was.
    /// </summary>
    public class HistoryList
    {
        private Stack<IHistoryItem> m_backStack = new Stack<IHistoryItem>();
        private Stack<IHistoryItem> m_forwardStack = new Stack<IHistoryItem>();
        private IHistoryItem m_current;

        public Stack<IHistoryItem> BackStack
        {
            get { return m_backStack; }
        }

        public Stack<IHistoryItem> ForwardStack
        {
            get { return m_forwardStack; }
        }

        public IHistoryItem Current
        {
            get { return m_current; }
        }

        /// <summary>
        /// Makes the item the current one. The previous item goes on the back stack and the
        /// forward stack is emptied; an item equal to the current one only replaces it.
        /// </summary>
        public void Add(IHistoryItem item)
        {
            if (item == null)
            {
                return;
            }

            if (m_current != null)
            {
                if (m_current.AreEqual(item))
                {
                    m_current = item;
                    return;
                }
                m_backStack.Push(m_current);
            }
            m_current = item;
            m_forwardStack.Clear();
        }

        /// <summary>
        /// Moves one usable stop back; false when nothing moved. lastViewed is the item left.
        /// </summary>
        public bool MoveBack(out IHistoryItem lastViewed)
        {
            return Move(m_backStack, m_forwardStack, out lastViewed);
        }

        /// <summary>
        /// Moves one usable stop forward; false when nothing moved. lastViewed is the item left.
        /// </summary>
        public bool MoveForward(out IHistoryItem lastViewed)
        {
            return Move(m_forwardStack, m_backStack, out lastViewed);
        }

        /// <summary>
        /// True when the current item lets the user leave for the destination.
        /// </summary>
        public bool CanLeaveFor(IHistoryItem destination)
        {
            return m_current == null || m_current.AllowNavigationFromHere(destination);
        }

        private bool Move(Stack<IHistoryItem> from, Stack<IHistoryItem> to, out IHistoryItem lastViewed)
        {
            lastViewed = null;
            while (from.Count > 0)
            {
                IHistoryItem candidate = from.Peek();
                if (candidate == null || !candidate.Validate())
                {
                    from.Pop();
                    continue;
                }

                if (!CanLeaveFor(candidate))
                {
                    return false;
                }

                from.Pop();
                if (!candidate.AllowToNavigateToHere(m_current))
                {
                    continue;
                }

                if (m_current != null)
                {
                    to.Push(m_current);
                }
                lastViewed = m_current;
                m_current = candidate;
                return true;
            }
            return false;
        }
    }
}
