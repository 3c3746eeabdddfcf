using System.Runtime.CompilerServices;

// The tests set the grid view's internal duplex and blank-page settings as the viewer does.
[assembly: InternalsVisibleTo("Seagull.DataViewer.BarTender.Tests")]
