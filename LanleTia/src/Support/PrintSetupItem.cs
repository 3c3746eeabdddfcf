namespace LanleTia.Support
{
    /// <summary>
    /// The printer and copy counts a user chose for one document.
    /// </summary>
    public class PrintSetupItem
    {
        public string PrinterName { get; set; }

        public int IdenticalCopies { get; set; }

        public int SerializedCopies { get; set; }
    }
}
