// Stand-in for the label engine's SDK: the enumerations its callers name.
using System;

namespace Seagull.BarTender.Print
{
    /// <summary>Shape of a label, and of its corners.</summary>
    public enum Shape
    {
        RECTANGLE = 0,
        ROUNDED_RECTANGLE = 2,
        ROUNDED_SHAPE_ALL_CORNERS = 3,
        ELLIPSE = 4
    }

    /// <summary>The corner of the page where the first label sits.</summary>
    public enum StartingCorners
    {
        ELT_UPPERLEFT = 0,
        ELT_UPPERRIGHT = 1,
        ELT_LOWERLEFT = 2,
        ELT_LOWERRIGHT = 3
    }

    public enum StartingPositionDirections
    {
        HORIZONTAL = 0,
        VERTICAL = 1
    }

    /// <summary>File type of an exported image.</summary>
    public enum ImageType
    {
        BMP = 0,
        JPEG = 1,
        GIF = 2,
        PNG = 3,
        TIFF = 4
    }

    public enum ColorDepth
    {
        Monochrome = 1,
        Colors16 = 2,
        Colors256 = 3,
        Colors24Bit = 4
    }

    /// <summary>What an export does when its file already exists.</summary>
    public enum OverwriteOptions
    {
        DoNotOverwrite = 0,
        AppendNumber = 1,
        Overwrite = 2
    }

    /// <summary>Which of the engine's windows are shown.</summary>
    public enum VisibleWindows
    {
        None = 0,
        InteractiveDialogs = 1,
        FocusedDocument = 2
    }

    /// <summary>Where an XML script comes from.</summary>
    public enum XMLSourceType
    {
        File = 0,
        ScriptString = 1
    }
}
