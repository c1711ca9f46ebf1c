/*
 * Holds five static alert lists (alarm, fault, general fault, out of service, in test) and shows
 * them in two text blocks. The upper block shows the entry at a movable index in the selected tab,
 * and the lower block shows the newest entry of the highest-priority non-empty list. Adding
 * reports, selecting a tab, moving up or down, and resetting all change the tab or index and then
 * call UpdateReports. UpdateReports redraws both blocks, the tab highlights and the underline.
 * Clicking either block opens the MessageInfo page with the shown alert's identifiers, except for
 * general faults or alerts marked not clickable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace VirtualPanelLib.Pages
{
	/// <summary>
	/// Interaction logic for Messages.xaml
	/// </summary>
	public partial class Messages : UserControl, IBasePage
	{
		#region Data members
		/// <summary>
		/// The lists are static, so every Messages instance reads and changes the same reports. The
		/// current tab and index are per instance, so only the instance that changes a list
		/// redraws.
		/// </summary>
		private static List<Alert> mAlarmReports = new List<Alert>();			
		private static List<Alert> mFaultReports = new List<Alert>();			
		private static List<Alert> mGenFaultReports = new List<Alert>();		
		private static List<Alert> mOutOfServiceReports = new List<Alert>();	
		private static List<Alert> mInTestReports = new List<Alert>();			
		
		/// <summary>
		/// Selects which list the upper block shows and which tab is underlined.
		/// </summary>
		private Tabs mCurrentTab;
		/// <summary>
		/// Zero-based position in the current tab's list. UpdateReports only clamps it from above,
		/// so the handlers that change it keep it at zero or more.
		/// </summary>
		private int mCurrInd;
		/// <summary>
		/// The alert shown in the upper block, or null when its tab is empty. The click handler
		/// uses it and the matching tab field to open the detail page.
		/// </summary>
		Alert alertMessageTop;
		Tabs tabMessageTop;
		/// <summary>
		/// The alert shown in the lower block, or null when all five lists are empty.
		/// </summary>
		Alert alertMessageBottom;
		Tabs tabMessageBottom;
		#endregion Data members

		#region Constructors and destructors
		public Messages()
		{
			this.InitializeComponent();
		}
		#endregion Constructors and destructors

		#region IBasePage Members
		/// <summary>
		/// Redraws every time the page is shown, since the static lists may have changed while it
		/// was hidden.
		/// </summary>
		public void Show()
		{
			UpdateReports();
		}

		public void Hide()
		{
		}
		#endregion IBasePage Members

		#region Properties
		/// <summary>
		/// Total of all five lists, including out-of-service and in-test entries.
		/// </summary>
		public static int MessageCount
		{
			get
			{
				return mAlarmReports.Count + mFaultReports.Count + mGenFaultReports.Count + mOutOfServiceReports.Count + mInTestReports.Count;
			}
		}
		#endregion Properties

		#region Methods
		/// <summary>
		/// Appends the alert and jumps to its tab without resetting the index. UpdateReports then
		/// clamps an index that lies past the end of the shorter list.
		/// </summary>
		internal void AddReport(Alert alert, Tabs tab)
		{
			switch (tab)
			{
				case Tabs.Alarm :
					mAlarmReports.Add(alert);
					mCurrentTab = Tabs.Alarm;
					break;
				case Tabs.Fault :
					mFaultReports.Add(alert);
					mCurrentTab = Tabs.Fault;
					break;
				case Tabs.GenFault :
					mGenFaultReports.Add(alert);
					mCurrentTab = Tabs.GenFault;
					break;
				case Tabs.OutService:
					mOutOfServiceReports.Add(alert);
					mCurrentTab = Tabs.OutService;
					break;
				case Tabs.InTest:
					mInTestReports.Add(alert);
					mCurrentTab = Tabs.InTest;
					break;
			}

			UpdateReports();
		}
		/// <summary>
		/// Picks the first non-empty list in the order alarm, fault, general fault, out of service,
		/// in test. If all are empty, the tab stays as it is. Nothing is redrawn here.
		/// </summary>
		public void AutoSetTab()
		{
			if (mAlarmReports.Count > 0)
			{
				mCurrentTab = Tabs.Alarm;
			}
			else if (mFaultReports.Count > 0)
			{
				mCurrentTab = Tabs.Fault;
			}
			else if (mGenFaultReports.Count > 0)
			{
				mCurrentTab = Tabs.GenFault;
			}
			else if (mOutOfServiceReports.Count > 0)
			{
				mCurrentTab = Tabs.OutService;
			}
			else if (mInTestReports.Count > 0)
			{
				mCurrentTab = Tabs.InTest;
			}
		}

		/// <summary>
		/// Rebuilds both text blocks, the tab backgrounds and the underline from the current lists,
		/// tab and index. Each case either writes an empty-tab text and clears alertMessageTop, or
		/// formats the entry at mCurrInd.
		/// </summary>
		public void UpdateReports()
		{
			// Defaults for both blocks. They remain when a list is empty and no case or branch
			// below overwrites them.
			mCurMessage.Text = GeneralFunctions.GetUIString("NoMessages");
			mLastMessage.Text = GeneralFunctions.GetUIString("NoMessages");

			switch (mCurrentTab)
			{
				case Tabs.Alarm :
					if (mAlarmReports.Count == 0)
					{
						mCurMessage.Text = GeneralFunctions.GetUIString("NoAlarmMessages");
						alertMessageTop = null;
					}
					else
					{
						// Pulls a stale index back onto the last entry. For example, index 4 with
						// 2 alarms becomes 1, and "2/2" is shown.
						if (mCurrInd >= mAlarmReports.Count)
							mCurrInd = mAlarmReports.Count - 1;
						
						alertMessageTop = mAlarmReports[mCurrInd];
						tabMessageTop = Tabs.Alarm;

						FormatAlarmMessage(mCurMessage, mAlarmReports[mCurrInd], mCurrInd, mAlarmReports.Count);
					}
					// Alarms and general faults never show the more-info label. Fault,
					// out-of-service and in-test entries show it when a message is present.
					lblMoreInfo.Visibility = Visibility.Hidden;
					break;

				case Tabs.Fault :
					if (mFaultReports.Count == 0)
					{
						mCurMessage.Text = GeneralFunctions.GetUIString("NoFaultMessages");
						alertMessageTop = null;
					}
					else
					{
						if (mCurrInd >= mFaultReports.Count)
							mCurrInd = mFaultReports.Count - 1;

						alertMessageTop = mFaultReports[mCurrInd];
						tabMessageTop = Tabs.Fault;

						FormatFaultMessage(mCurMessage, mFaultReports[mCurrInd], mCurrInd, mFaultReports.Count);
						lblMoreInfo.Visibility = Visibility.Visible;
					}
					break;
				case Tabs.GenFault:
					if (mGenFaultReports.Count == 0)
					{
						mCurMessage.Text = GeneralFunctions.GetUIString("NoMessages");
						alertMessageTop = null;
					}
					else
					{
						if (mCurrInd >= mGenFaultReports.Count)
							mCurrInd = mGenFaultReports.Count - 1;
						
						alertMessageTop = mGenFaultReports[mCurrInd];
						tabMessageTop = Tabs.GenFault;

						FormatGeneralFaultMessage(mCurMessage, mGenFaultReports[mCurrInd], mCurrInd, mGenFaultReports.Count);
					}
					lblMoreInfo.Visibility = Visibility.Hidden;					
					break;
				case Tabs.OutService:
					if (mOutOfServiceReports.Count == 0)
					{
						mCurMessage.Text = GeneralFunctions.GetUIString("NoDetsOutService");
						alertMessageTop = null;
					}
					else
					{
						if (mCurrInd >= mOutOfServiceReports.Count)
							mCurrInd = mOutOfServiceReports.Count - 1;

						alertMessageTop = mOutOfServiceReports[mCurrInd];
						tabMessageTop = Tabs.OutService;

						FormatOutOfServiceMessage(mCurMessage, mOutOfServiceReports[mCurrInd], mCurrInd, mOutOfServiceReports.Count);
						lblMoreInfo.Visibility = Visibility.Visible;
					}
					break;
				case Tabs.InTest:
					if (mInTestReports.Count == 0)
					{
						mCurMessage.Text = GeneralFunctions.GetUIString("NoDetsInTest");
						alertMessageTop = null;
					}
					else
					{
						if (mCurrInd >= mInTestReports.Count)
							mCurrInd = mInTestReports.Count - 1;

						alertMessageTop = mInTestReports[mCurrInd];
						tabMessageTop = Tabs.InTest;

						FormatInTestMessage(mCurMessage, mInTestReports[mCurrInd], mCurrInd, mInTestReports.Count);
						lblMoreInfo.Visibility = Visibility.Visible;
					}
					break;
			}

			// The lower block ignores the selected tab and always shows the newest entry of the
			// highest-priority non-empty list. With 2 alarms and 5 faults it shows alarm "2/2".
			alertMessageBottom = null;
			if (mAlarmReports.Count > 0)
			{
				FormatAlarmMessage(mLastMessage, mAlarmReports.Last(), mAlarmReports.Count - 1, mAlarmReports.Count);
				alertMessageBottom = mAlarmReports.Last();
				tabMessageBottom = Tabs.Alarm;
			}
			else if (mFaultReports.Count > 0)
			{
				FormatFaultMessage(mLastMessage, mFaultReports.Last(), mFaultReports.Count - 1, mFaultReports.Count);
				alertMessageBottom = mFaultReports.Last();
				tabMessageBottom = Tabs.Fault;
			}
			else if (mGenFaultReports.Count > 0)
			{
				FormatGeneralFaultMessage(mLastMessage, mGenFaultReports.Last(), mGenFaultReports.Count - 1, mGenFaultReports.Count);
				alertMessageBottom = mGenFaultReports.Last();
				tabMessageBottom = Tabs.GenFault;
			}
			else if (mOutOfServiceReports.Count > 0)
			{
				FormatOutOfServiceMessage(mLastMessage, mOutOfServiceReports.Last(), mOutOfServiceReports.Count - 1, mOutOfServiceReports.Count);				
				alertMessageBottom = mOutOfServiceReports.Last();
				tabMessageBottom = Tabs.OutService;
			}
			else if (mInTestReports.Count > 0)
			{
				FormatInTestMessage(mLastMessage, mInTestReports.Last(), mInTestReports.Count - 1, mInTestReports.Count);				
				alertMessageBottom = mInTestReports.Last();
				tabMessageBottom = Tabs.InTest;
			}

			// Each tab is tinted whenever its list holds entries: red for alarms, yellow for the
			// rest, and transparent when empty.
			mAlarm.Background = mAlarmReports.Count == 0 ? Brushes.Transparent : Brushes.Red;
			mFault.Background = mFaultReports.Count == 0 ? Brushes.Transparent : Brushes.Yellow;
			mGenFault.Background = mGenFaultReports.Count == 0 ? Brushes.Transparent : Brushes.Yellow;
			mOutService.Background = mOutOfServiceReports.Count == 0 ? Brushes.Transparent : Brushes.Yellow;
			mInTest.Background = mInTestReports.Count == 0 ? Brushes.Transparent : Brushes.Yellow;

			ResetUnderlining(mCurrentTab);
		}

		/// <summary>
		/// Steps toward the first entry and stops at 0. The upper bound is left to the clamp in
		/// UpdateReports.
		/// </summary>
		private void MessageUp(object sender, RoutedEventArgs e)
		{
			mCurrInd--;

			if (mCurrInd < 0)
				mCurrInd = 0;

			UpdateReports();
		}

		/// <summary>
		/// Steps toward the last entry of the current tab's list. For example, with 3 entries and
		/// index 2, it goes to 3 and is clamped back to 2.
		/// </summary>
		private void MessageDown(object sender, RoutedEventArgs e)
		{
			int size = 0;

			switch (mCurrentTab)
			{
				case Tabs.Alarm:
					size = mAlarmReports.Count;
					break;
				case Tabs.Fault:
					size = mFaultReports.Count;
					break;
				case Tabs.GenFault:
					size = mGenFaultReports.Count;
					break;
				case Tabs.OutService:
					size = mOutOfServiceReports.Count;
					break;
				case Tabs.InTest:
					size = mInTestReports.Count;
					break;
			}
			mCurrInd++;

			if (mCurrInd >= size)
				mCurrInd = size - 1;

			// For an empty list, size - 1 is -1, so this second clamp returns the index to 0.
			if (mCurrInd < 0)
				mCurrInd = 0;

			UpdateReports();
		}

		/// <summary>
		/// Hides all five underline rectangles before showing the one for the tab. This way exactly
		/// one is visible for any listed tab value.
		/// </summary>
		private void ResetUnderlining(Tabs tab)
		{
			rectAlarmsDetector.Visibility = Visibility.Hidden;
			rectFaultsDetector.Visibility = Visibility.Hidden;
			rectOutServiceDetector.Visibility = Visibility.Hidden;
			rectInTestDetector.Visibility = Visibility.Hidden;
			rectFaultsCentral.Visibility = Visibility.Hidden;

			switch (tab)
			{
				case Tabs.Alarm:
					rectAlarmsDetector.Visibility = Visibility.Visible;
					break;
				case Tabs.Fault:
					rectFaultsDetector.Visibility = Visibility.Visible;
					break;
				case Tabs.OutService:
					rectOutServiceDetector.Visibility = Visibility.Visible;
					break;
				case Tabs.InTest:
					rectInTestDetector.Visibility = Visibility.Visible;
					break;
				case Tabs.GenFault:
					rectFaultsCentral.Visibility = Visibility.Visible;
					break;
			}
		}

		private void ShowHome(object sender, RoutedEventArgs e)
		{
			VirtualPanel.SetPage(PageEnum.Home);
		}

		/// <summary>
		/// Clears the alarm, fault and general-fault lists and goes back to the first entry. The
		/// out-of-service and in-test lists and the current tab are kept.
		/// </summary>
		internal void Reset()
		{
			mAlarmReports.Clear();
			mFaultReports.Clear();
			mGenFaultReports.Clear();

			mCurrInd = 0;
			UpdateReports();
		}

		/// <summary>
		/// Each formatter clears the block first, so repeated redraws replace the content instead
		/// of appending to it. The bold header is followed by CentralName and then Description on
		/// separate lines.
		/// </summary>
		private void FormatAlarmMessage(TextBlock bloc, Alert alert, int index, int total)
		{
			bloc.Inlines.Clear();

			var firstLine = new Run(alert.Message) { FontWeight = FontWeights.Bold, Foreground = Brushes.Red };
			// The index is zero-based, so the position is shown plus one. Index 0 of 3 reads
			// "1/3".
			var secondRun = new Run(string.Format("    {0}/{1}", index + 1, total)) { FontWeight = FontWeights.Bold, Foreground = Brushes.Red };
			bloc.Inlines.Add(firstLine);
			bloc.Inlines.Add(secondRun);

			bloc.Inlines.Add(new LineBreak());
			bloc.Inlines.Add(alert.CentralName);
			bloc.Inlines.Add(new LineBreak());
			bloc.Inlines.Add(alert.Description);
		}

		/// <summary>
		/// Same layout as alarms, but in yellow.
		/// </summary>
		private void FormatFaultMessage(TextBlock bloc, Alert alert, int index, int total)
		{
			bloc.Inlines.Clear();

			var firstLine = new Run(alert.Message) { FontWeight = FontWeights.Bold, Foreground = Brushes.Yellow };
			var secondRun = new Run(string.Format("    {0}/{1}", index + 1, total)) { FontWeight = FontWeights.Bold, Foreground = Brushes.Yellow };
			bloc.Inlines.Add(firstLine);
			bloc.Inlines.Add(secondRun);

			bloc.Inlines.Add(new LineBreak());
			bloc.Inlines.Add(alert.CentralName);
			bloc.Inlines.Add(new LineBreak());
			bloc.Inlines.Add(alert.Description);
		}

		/// <summary>
		/// The header is the localized out-of-service text instead of the alert's message. The
		/// message moves to a fourth line after the description.
		/// </summary>
		private void FormatOutOfServiceMessage(TextBlock bloc, Alert alert, int index, int total)
		{
			bloc.Inlines.Clear();

			var firstLine = new Run(GeneralFunctions.GetUIString("QtyDetsOutService")) { FontWeight = FontWeights.Bold, Foreground = Brushes.Yellow };
			var secondRun = new Run(string.Format("    {0}/{1}", index + 1, total)) { FontWeight = FontWeights.Bold, Foreground = Brushes.Yellow };
			bloc.Inlines.Add(firstLine);
			bloc.Inlines.Add(secondRun);

			bloc.Inlines.Add(new LineBreak());
			bloc.Inlines.Add(alert.CentralName);
			bloc.Inlines.Add(new LineBreak());
			bloc.Inlines.Add(alert.Description);
			bloc.Inlines.Add(new LineBreak());
			bloc.Inlines.Add(alert.Message);
		}

		/// <summary>
		/// Same layout as out of service, with the in-test header text.
		/// </summary>
		private void FormatInTestMessage(TextBlock bloc, Alert alert, int index, int total)
		{
			bloc.Inlines.Clear();

			var firstLine = new Run(GeneralFunctions.GetUIString("QtyDetsInTest")) { FontWeight = FontWeights.Bold, Foreground = Brushes.Yellow };
			var secondRun = new Run(string.Format("    {0}/{1}", index + 1, total)) { FontWeight = FontWeights.Bold, Foreground = Brushes.Yellow };
			bloc.Inlines.Add(firstLine);
			bloc.Inlines.Add(secondRun);

			bloc.Inlines.Add(new LineBreak());
			bloc.Inlines.Add(alert.CentralName);
			bloc.Inlines.Add(new LineBreak());
			bloc.Inlines.Add(alert.Description);
			bloc.Inlines.Add(new LineBreak());
			bloc.Inlines.Add(alert.Message);
		}

		/// <summary>
		/// The description is the bold header here, and the message follows CentralName.
		/// </summary>
		private void FormatGeneralFaultMessage(TextBlock bloc, Alert alert, int index, int total)
		{
			bloc.Inlines.Clear();

			var firstLine = new Run(alert.Description) { FontWeight = FontWeights.Bold, Foreground = Brushes.Yellow };
			var secondRun = new Run(string.Format("    {0}/{1}", index + 1, total)) { FontWeight = FontWeights.Bold, Foreground = Brushes.Yellow };
			bloc.Inlines.Add(firstLine);
			bloc.Inlines.Add(secondRun);

			bloc.Inlines.Add(new LineBreak());
			bloc.Inlines.Add(alert.CentralName);
			bloc.Inlines.Add(new LineBreak());
			bloc.Inlines.Add(alert.Message);
			// Adds a zone line only when ZoneName is not the empty string.
			if (alert.ZoneName != string.Empty)
			{
				bloc.Inlines.Add(new LineBreak());
				bloc.Inlines.Add(alert.ZoneName);
			}
		}

		/// <summary>
		/// The tab-select handlers reset the index only when the tab actually changes. Clicking the
		/// current tab again keeps the shown position.
		/// </summary>
		private void SelectTabAlarm(object sender, RoutedEventArgs e)
		{
			if (mCurrentTab != Tabs.Alarm)
				mCurrInd = 0;
			
			mCurrentTab = Tabs.Alarm;
			UpdateReports();
		}

		private void SelectTabFault(object sender, RoutedEventArgs e)
		{
			if (mCurrentTab != Tabs.Fault)
				mCurrInd = 0;

			mCurrentTab = Tabs.Fault;
			UpdateReports();
		}

		private void SelectTabOutOfService(object sender, RoutedEventArgs e)
		{
			if (mCurrentTab != Tabs.OutService)
				mCurrInd = 0;

			mCurrentTab = Tabs.OutService;
			UpdateReports();
		}

		private void SelectTabInTest(object sender, RoutedEventArgs e)
		{
			if (mCurrentTab != Tabs.InTest)
				mCurrInd = 0;

			mCurrentTab = Tabs.InTest;
			UpdateReports();
		}

		private void SelectTabGenFault(object sender, RoutedEventArgs e)
		{
			if (mCurrentTab != Tabs.GenFault)
				mCurrInd = 0;

			mCurrentTab = Tabs.GenFault;
			UpdateReports();
		}

		/// <summary>
		/// Removes the in-test and out-of-service alerts whose GroupID matches; the other three
		/// lists are untouched. Nothing is redrawn, so the change appears at the next
		/// UpdateReports, for example through AddReport.
		/// </summary>
		public void CleanPreviousGroupMessages(byte groupid)
		{
			mInTestReports.RemoveAll(alert=>alert.GroupID == groupid);
			mOutOfServiceReports.RemoveAll(alert=>alert.GroupID == groupid);
		}
		#endregion Methods

		/// <summary>
		/// Opens details for the upper block's alert. It does nothing when no alert is shown, when
		/// the alert is not clickable, or when it came from the general-fault tab.
		/// </summary>
		private void ShowMessageInfoTop(object sender, MouseButtonEventArgs e)
		{
			if (alertMessageTop == null)
				return;

			if (!alertMessageTop.DetailClickable)
				return;

			if (tabMessageTop == Tabs.GenFault)
				return;

			// The identifiers are assigned to MessageInfo before SetPage is called for that page.
			MessageInfo.CentralID = alertMessageTop.CentralID;
			MessageInfo.CentralName = alertMessageTop.CentralName;
			MessageInfo.ZoneID = alertMessageTop.ZoneID;
			MessageInfo.ZoneName = alertMessageTop.ZoneName;
			MessageInfo.DetectorID = alertMessageTop.DetectorID;

			VirtualPanel.SetPage(PageEnum.MessageInfo);
		}

		/// <summary>
		/// Same as the upper handler, but for the newest alert shown in the lower block.
		/// </summary>
		private void ShowMessageInfoBottom(object sender, MouseButtonEventArgs e)
		{
			if (alertMessageBottom == null)
				return;

			if (!alertMessageBottom.DetailClickable)
				return;

			if (tabMessageBottom == Tabs.GenFault)
				return;

			MessageInfo.CentralID = alertMessageBottom.CentralID;
			MessageInfo.CentralName = alertMessageBottom.CentralName;
			MessageInfo.ZoneID = alertMessageBottom.ZoneID;
			MessageInfo.ZoneName = alertMessageBottom.ZoneName;
			MessageInfo.DetectorID = alertMessageBottom.DetectorID;

			VirtualPanel.SetPage(PageEnum.MessageInfo);
		}
	}
}
