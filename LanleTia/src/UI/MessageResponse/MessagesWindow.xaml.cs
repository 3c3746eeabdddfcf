/*
 * A dialog that lists messages filtered by the severity level in AppData. It restores its width
 * from AppData and saves it back only when OK is pressed, and on load it limits its height and
 * changes its caption style.
 */
#region Using Directives

using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Seagull.BarTender.Print;
using LanleTia.Properties;
using LanleTia.Support;
using Window = System.Windows.Window;

#endregion // Using Directives

namespace LanleTia.UI.MessageResponse
{
	public partial class MessagesWindow : Window
	{
		#region Constants

		private const int MaxStartupHeight = 480;

		#endregion

		#region Fields

		private AppData _appData;

		#endregion

		#region Constructors

		public MessagesWindow(string title, Messages messages, AppData appData)
		{
			InitializeComponent();

			_labelTitle.Text = title;
			Width = appData.LastMessageWindowWidth;

			_appData = appData;

			_messagesPanel.SetMessages(messages, appData.MessageSeverityLevel);
		}

		#endregion

		#region Methods

		#region Public Properties

		public bool HasMessages
		{
			get
			{
				return _messagesPanel.HasMessages;
			}
		}

		#endregion

		#region Event Handlers

		private void ButtonOK_Click(object sender, RoutedEventArgs e)
		{
			// Only the OK button saves the width; closing the window any other way keeps the old
			// value.
			_appData.LastMessageWindowWidth = ActualWidth;
			Close();
		}

		private void ButtonCopy_Click(object sender, RoutedEventArgs e)
		{
			_messagesPanel.CopyMessagesToClipboard();
		}

		[DllImport("user32.dll")]
		internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);

		[DllImport("user32.dll")]
		internal static extern int GetWindowLong(IntPtr hwnd, int index);

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The content-sized window can be taller than the limit. Switching to Manual makes the
			// fixed Height stick, and the window is then centred over Owner. For example, an owner
			// at Left 100 that is 800 wide, with a 400-wide window, gives Left 300.
			if (ActualHeight > MaxStartupHeight)
			{
				SizeToContent = SizeToContent.Manual;
				Height = MaxStartupHeight;
				Left = Owner.Left + (Owner.ActualWidth - ActualWidth) / 2;
				Top = Owner.Top + (Owner.ActualHeight - Height) / 2;
			}

			//Remove the minimize and maximize buttons from the window style
			IntPtr hwnd = new WindowInteropHelper(this).Handle;
			long value = GetWindowLong(hwnd, -16);
			// The style value is read, two bits are cleared with a mask, and it is written back.
			// The masked long is narrowed to int for the call.
			SetWindowLong(hwnd, -16, (int)(value & ~0x00020000L & ~0x00010000L));
		}

		#endregion

		#endregion
	}
}
