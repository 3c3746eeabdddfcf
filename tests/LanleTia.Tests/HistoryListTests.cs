using System.Collections.Generic;
using LanleTia.Controls.HistoryNavigator;
using LanleTia.Controls.HistoryNavigator.Helpers;
using Xunit;

namespace LanleTia.Tests
{
    public class HistoryListTests
    {
        private class Place : IHistoryItem
        {
            public string Name;
            public bool Valid = true;
            public bool MayLeave = true;

            public bool AreEqual(IHistoryItem toCompare) { return toCompare is Place && ((Place)toCompare).Name == Name; }
            public bool AllowToNavigateToHere(IHistoryItem originHistoryItem) { return originHistoryItem != null; }
            public bool AllowNavigationFromHere(IHistoryItem destinationHistoryItem) { return MayLeave; }
            public bool Validate() { return Valid; }
        }

        [Fact]
        public void BackAndForwardRetraceTheVisitsARepeatReplacesAndANewVisitDropsTheForwardStops()
        {
            HistoryList history = new HistoryList();
            Place a = new Place { Name = "a" }, b = new Place { Name = "b" }, c = new Place { Name = "c" };
            history.Add(a);
            history.Add(new Place { Name = "b" });
            history.Add(b);
            history.Add(c);

            IHistoryItem left;
            Assert.True(history.MoveBack(out left));
            Assert.Same(c, left);
            Assert.Same(b, history.Current);
            Assert.True(history.MoveBack(out left));
            Assert.Same(a, history.Current);
            Assert.False(history.MoveBack(out left));

            Assert.True(history.MoveForward(out left));
            Assert.Same(b, history.Current);

            Place d = new Place { Name = "d" };
            history.Add(d);
            Assert.Empty(history.ForwardStack);
            Assert.Equal(new List<IHistoryItem> { b, a }, new List<IHistoryItem>(history.BackStack));
        }

        [Fact]
        public void InvalidStopsAreDroppedAndARefusedLeaveKeepsThePlace()
        {
            HistoryList history = new HistoryList();
            Place a = new Place { Name = "a" }, gone = new Place { Name = "gone" }, admin = new Place { Name = "admin" };
            history.Add(a);
            history.Add(gone);
            history.Add(admin);
            gone.Valid = false;

            admin.MayLeave = false;
            IHistoryItem left;
            Assert.False(history.MoveBack(out left));
            Assert.Same(admin, history.Current);
            Assert.Equal(new List<IHistoryItem> { a }, new List<IHistoryItem>(history.BackStack));

            admin.MayLeave = true;
            Assert.True(history.MoveBack(out left));
            Assert.Same(a, history.Current);
            Assert.Empty(history.BackStack);
            Assert.Equal(new List<IHistoryItem> { admin }, new List<IHistoryItem>(history.ForwardStack));
        }
    }
}
