using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LanleTia.Controls.HistoryNavigator.Helpers;

namespace LanleTia.Controls.HistoryNavigator
{
    /// <summary>
    /// Back, Forward and Home buttons over a history of IHistoryItem. The owner adds an item for
    /// each place it shows and moves there when a button event arrives.
    /// </summary>
    public partial class HistoryNavigator : UserControl
    {
        private HistoryList m_history = new HistoryList();

        public event HistoryEventHandler HomeButtonClicked;

        public event HistoryEventHandler BackButtonClicked;

        public event HistoryEventHandler ForwardButtonClicked;

        public HistoryNavigator()
        {
            InitializeComponent();
            // Back and Forward start disabled for the empty history.
            UpdateButtons();
        }

        public Stack<IHistoryItem> BackHistoryStack
        {
            get { return m_history.BackStack; }
        }

        public Stack<IHistoryItem> ForwardHistoryStack
        {
            get { return m_history.ForwardStack; }
        }

        public IHistoryItem CurrentNavigationItem
        {
            get { return m_history.Current; }
        }

        /// <summary>
        /// The item Home navigates to.
        /// </summary>
        public IHistoryItem HomeHistoryItemTemplate { get; set; }

        public bool IsBackButtonVisible
        {
            get { return _backButton.Visibility == Visibility.Visible; }
            // Collapsed, so a hidden button takes no room.
            set { _backButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsForwardButtonVisible
        {
            get { return _forwardButton.Visibility == Visibility.Visible; }
            set { _forwardButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsHomeButtonVisible
        {
            get { return _homeButton.Visibility == Visibility.Visible; }
            set { _homeButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsHomeButtonEnabled
        {
            get { return _homeButton.IsEnabled; }
            set { _homeButton.IsEnabled = value; }
        }

        public void AddHistoryItem(IHistoryItem item)
        {
            m_history.Add(item);
            UpdateButtons();
        }

        public void ClickBack()
        {
            IHistoryItem lastViewed;
            // lastViewed is the item left behind. By the time the event is raised, Current is
            // already the item moved to.
            if (m_history.MoveBack(out lastViewed))
            {
                // Buttons are set before the event, so handlers see the new state. They are set
                // again afterwards, because handlers may add items.
                UpdateButtons();
                Raise(BackButtonClicked, lastViewed);
            }
            UpdateButtons();
        }

        public void ClickForward()
        {
            IHistoryItem lastViewed;
            if (m_history.MoveForward(out lastViewed))
            {
                UpdateButtons();
                Raise(ForwardButtonClicked, lastViewed);
            }
            UpdateButtons();
        }

        private void ClickHome()
        {
            // Nothing is raised when the history refuses to leave for the home item.
            if (!m_history.CanLeaveFor(HomeHistoryItemTemplate))
            {
                return;
            }

            // The history itself is not moved here. The handler receives the home item as
            // CurrentNavigationItem and adds it as the owner does for any place.
            if (HomeButtonClicked != null)
            {
                HomeButtonClicked(this, new HistoryEventArgs { CurrentNavigationItem = HomeHistoryItemTemplate, LastViewedNavigationItem = m_history.Current });
            }
        }

        private void Raise(HistoryEventHandler handler, IHistoryItem lastViewed)
        {
            if (handler != null)
            {
                handler(this, new HistoryEventArgs { CurrentNavigationItem = m_history.Current, LastViewedNavigationItem = lastViewed });
            }
        }

        private void UpdateButtons()
        {
            // Home is never touched here; its state comes only from IsHomeButtonEnabled.
            _backButton.IsEnabled = m_history.BackStack.Count > 0;
            _forwardButton.IsEnabled = m_history.ForwardStack.Count > 0;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            ClickBack();
        }

        private void ForwardButton_Click(object sender, RoutedEventArgs e)
        {
            ClickForward();
        }

        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            ClickHome();
        }
    }
}
