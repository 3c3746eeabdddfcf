using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace LanleTia.Controls.SearchTextBox
{
    /// <summary>
    /// A text box that raises Search a moment after typing stops, at once on Enter, and when
    /// Escape clears it.
    /// </summary>
    public class SearchTextBox : TextBox
    {
        public static readonly RoutedEvent SearchEvent = EventManager.RegisterRoutedEvent(
            "Search", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchTextBox));

        private DispatcherTimer m_delay;

        public SearchTextBox()
        {
            m_delay = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            m_delay.Tick += Delay_Tick;
        }

        public event RoutedEventHandler Search
        {
            add { AddHandler(SearchEvent, value); }
            remove { RemoveHandler(SearchEvent, value); }
        }

        public bool HasText
        {
            get { return !string.IsNullOrEmpty(Text); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Restarting on every change makes Search fire 500 ms after the last keystroke, not
            // after the first.
            m_delay.Stop();
            m_delay.Start();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                RaiseSearch();
                e.Handled = true;
                return;
            }

            // Escape on an empty box falls through to the base handler and raises no Search.
            if (e.Key == Key.Escape && HasText)
            {
                // Clear restarts the timer through OnTextChanged; RaiseSearch stops it again, so
                // Escape raises Search once, not twice.
                Clear();
                RaiseSearch();
                e.Handled = true;
                return;
            }

            base.OnKeyDown(e);
        }

        private void Delay_Tick(object sender, EventArgs e)
        {
            RaiseSearch();
        }

        private void RaiseSearch()
        {
            // Stopping first keeps a pending tick from raising a second Search after Enter or
            // Escape.
            m_delay.Stop();
            RaiseEvent(new RoutedEventArgs(SearchEvent, this));
        }
    }
}
