using LanleTia.DocumentLibrary.FileTypes;
using Xunit;

namespace LanleTia.Tests
{
    public class FileTypeFiltererTests
    {
        // The program's types load their images through WPF, which Mono lacks; these differ only there.
        private class TypeOf : FileTypeBase
        {
            public TypeOf(string extension) { Extension = extension; }
        }

        [Fact]
        public void TheLibraryFilterKeepsMatchingNamesAndTheTypeComesFromTheExtension()
        {
            FileTypeBase btw = new TypeOf(".btw"), script = new TypeOf(".xml");
            FileTypeFilterer filterer = new FileTypeFilterer();
            filterer.AddFileType(btw);
            filterer.AddFileType(script);
            filterer.FirstPassFilterString = "Ship*; *Pallet*";

            Assert.Same(btw, filterer.GetFileType("shipping.BTW"));
            Assert.Same(script, filterer.GetFileType("BigPallet.xml"));
            Assert.Null(filterer.GetFileType("Invoice.btw"));
            Assert.Null(filterer.GetFileType("Ship.txt"));

            filterer.FirstPassFilterString = "";
            Assert.Same(btw, filterer.GetFileType("Invoice.btw"));
        }
    }
}
