namespace Seagull.BtSystem.Setup {
	using System.ComponentModel;

	/// <summary>
	/// Contract for each tab of the setup form. Init gets the owning form before Active, Save,
	/// CancelSave or IsValid are used.
	/// </summary>
	internal interface ILogDBSetupTabPage {
		/// <summary>
		/// Set all fields to not allow editing.
		/// </summary>
		bool ReadOnly { get; set; }

		/// <summary>
		/// Initialize all the members.
		/// </summary>
		void Init(LogDBSetupForm theForm);
		/// <summary>
		/// Perform all setup work.
		/// </summary>
		/// <param name="bOnOff">
		/// True if active, false if inactive.
		/// </param>
		void Active(bool bOnOff);
		/// <summary>
		/// Put fields in the save change mode.
		/// </summary>
		void Save();
		/// <summary>
		/// Put fields in the off save change mode.
		/// </summary>
		void CancelSave();
		/// <summary>
		/// Indicate if the page has valid, consistent and complete data.
		/// </summary>
		bool IsValid();
	}
}
