using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Seagull.BarTender.Print;
using System.Globalization;

public partial class StartingPositionPanel : PanelControl
{
    private int m_startingPosition;
    private StartingCorners m_startingCorner;
    private StartingPositionDirections m_startingPositionDirection;
    private int m_documentRows;
    private int m_documentColumns;
    private int m_totalLabels;

    private float m_backgroundWidth = 200.0f;
    private float m_backgroundHeight = 200.0f;
    private float m_rowHeight = 16.0f;                                       //height of rows (source label HxW), must be at least 16
    private float m_columnWidth = 16.0f;                                     //width of columns (source label HxW), must be at least 16
    private float m_marginTop = 0.0f;                                        //top margin for display only
    private float m_marginBottom = 0.0f;                                     //bottom margin for display only
    private float m_marginLeft = 0.0f;                                       //left margin for display only
    private float m_marginRight = 0.0f;                                      //right margin for display only
    private float m_cornerRadius = 0.0f;                                     //corner radius for display only

    protected void Page_Load(object sender, EventArgs e)
    {
        Config theConfig = (Config)Application["Config"];
        LabelFormat theDoc = CurrentFormatDoc.Get();

        // The startup script runs after every load, including the postback from printing, so the
        // client can refresh the selected start cell.
        if (theDoc == null || !theConfig.UseStartingPositionPanel)
            divStartingPosition.Visible = false;                //user turns off start position tag, hide the menu  
        else
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "updateStartingPositionPostPrint", 
                "if (typeof(UpdateStartingPositionPostPrint) == 'function') { UpdateStartingPositionPostPrint(); }",
                true);

            AddMobileSpacer();
        }
    }//end Page_load


    /// <summary>
    /// This function will check to see if we need to show the starting position.
    /// This panel can only be displayed if the values are set to true
    /// </summary>
    /// <returns></returns>
    public override bool DeterminePanelVisibility()
    {
        this.MainVisibleDiv = divStartingPosition;

        Config theConfig = (Config)Application["Config"];
        LabelFormat theDoc = CurrentFormatDoc.Get();

        //adjust visibility to show or hide
        if (theDoc == null || theDoc.PrintSetup.StartingPosition == 0 || 
            (theDoc.PageSetup.LabelColumns == 1 && theDoc.PageSetup.LabelRows == 1) ||    //No need to start at any location but first
            !theConfig.UseStartingPositionPanel)
        {
            Visible = false;
            return false;
        }
        else
            return true;
    }//end DeterminePanelVisibility


    public override void UpdateFormatDoc()
    {
        Config theConfig = (Config)Application["Config"];
        LabelFormat theDoc = CurrentFormatDoc.Get();

        if (theDoc == null)
            return;

        //get values from label format
        GetInitialValues(theDoc);
        // The spinner has to be filled before WriteSelectorTable, which greys out labels below
        // m_startingPosition, and before the posted number is read back below.
        startingPositionSpinner.Number = m_startingPosition;
        startingPositionSpinner.MaxValue = m_totalLabels;

        //build table to select starting position label & set up lawyout (based on data above)
        WriteSelectorTable(theDoc);                            

        //update start position data, if changed
        m_startingPosition = (int)startingPositionSpinner.Number;
        // Writes to the format only when the value changed, so an unchanged post does not change
        // the document.
        if (m_startingPosition != theDoc.PrintSetup.StartingPosition)
            theDoc.PrintSetup.StartingPosition = m_startingPosition;

    }//end UpdateFormatDoc


    private void GetInitialValues(LabelFormat formatDoc)
    {
        if (formatDoc == null)
            return;

        //Get number for starting positions ctrl
        m_startingPosition = UpdateDataIfInputInt(formatDoc.PrintSetup.StartingPosition, "startingPositionSpinner");
        
        //get starting corner information
        m_startingCorner = formatDoc.PageSetup.StartingCorner;
        m_startingPositionDirection = formatDoc.PageSetup.StartingPositionDirection;

        //sets rows and columns up to number of labels(only relevant for Grid(CO)
        m_documentColumns = formatDoc.PageSetup.LabelColumns;
        m_documentRows = formatDoc.PageSetup.LabelRows;
        // With a single row or column this is just the count along the other side. The client
        // script and the spinner use it as the upper bound.
        m_totalLabels = m_documentColumns * m_documentRows;

        //value for client (JS) to initalize seect ctrl
        Page.ClientScript.RegisterClientScriptBlock(Page.GetType(),
            "initTotalLabels",
            "var totalLabels=" + m_totalLabels.ToString() + ";",
            true);

        //determine dimentions for selector background as well as paper, label and corner sizes (based on above)
        if (formatDoc.PageSetup.PaperHeight > formatDoc.PageSetup.PaperWidth)
        {
            m_backgroundHeight = 200.0f;
            m_backgroundWidth = 200.0f * (formatDoc.PageSetup.PaperWidth / formatDoc.PageSetup.PaperHeight);
        }
        else
        {
            m_backgroundHeight = 200.0f * (formatDoc.PageSetup.PaperHeight / formatDoc.PageSetup.PaperWidth);
            m_backgroundWidth = 200.0f;
        }

        m_marginTop = (formatDoc.PageSetup.MarginTop / formatDoc.PageSetup.PaperHeight) * m_backgroundHeight;
        m_marginBottom = (formatDoc.PageSetup.MarginBottom / formatDoc.PageSetup.PaperHeight) * m_backgroundHeight;
        m_marginLeft = (formatDoc.PageSetup.MarginLeft / formatDoc.PageSetup.PaperWidth) * m_backgroundWidth;
        m_marginRight = (formatDoc.PageSetup.MarginRight / formatDoc.PageSetup.PaperWidth) * m_backgroundWidth;

        // Each row is the scaled paper height split by rows, minus both margins. Example: 200px
        // tall with 4 rows and 5px top and bottom margins gives 50 - 10 = 40px. This can go
        // negative, so the 16px floor below applies.
        m_rowHeight = (m_backgroundHeight / m_documentRows) - (m_marginTop + m_marginBottom);
        if (m_rowHeight < 16.0f)
            m_rowHeight = 16.0f;

        m_columnWidth = (m_backgroundWidth / m_documentColumns) - (m_marginLeft + m_marginRight);
        if (m_columnWidth < 16.0f)
            m_columnWidth = 16.0f;

        // The radius is one cell's pitch along the axis with more cells. Rounded rectangles then
        // divide it by 6 below. Ellipses keep the full value.
        if (m_documentColumns <= m_documentRows)                              //use height for corners when there are at least as many rows as columns, else width
            m_cornerRadius = m_backgroundHeight / m_documentRows;
        else
            m_cornerRadius = m_backgroundWidth / m_documentColumns;

        if (formatDoc.PageSetup.LabelShape == Shape.ROUNDED_RECTANGLE &&      //adjust corners if the user sets them to rounded corners
            formatDoc.PageSetup.LabelCorners == Shape.ROUNDED_SHAPE_ALL_CORNERS)
            m_cornerRadius /= 6.0f;

    }//end GetInitialValues


    private void WriteSelectorTable(LabelFormat document)
    {
        //update style attributes for background
        divSelectorBackground.Style.Add("padding-top", m_marginTop.ToString(CultureInfo.InvariantCulture) + "px");         
        divSelectorBackground.Style.Add("padding-bottom", m_marginBottom.ToString(CultureInfo.InvariantCulture) + "px");
        divSelectorBackground.Style.Add("padding-left", m_marginLeft.ToString(CultureInfo.InvariantCulture) + "px");
        divSelectorBackground.Style.Add("padding-right", m_marginRight.ToString(CultureInfo.InvariantCulture) + "px");

        tblStartingPositionSelector.Height = new Unit(m_backgroundHeight, UnitType.Pixel);
        tblStartingPositionSelector.Width = new Unit(m_backgroundWidth, UnitType.Pixel);

        //create and size selector table
        for (int row = 0; row < m_documentRows; row++)                                          //iterate columns and rows
        {
            TableRow tableRow = new TableRow();
            tblStartingPositionSelector.Rows.Add(tableRow);
            tableRow.Height = new Unit(m_rowHeight, UnitType.Pixel);                            //adjust row height
            
            for (int col = 0; col < m_documentColumns; col++)
            {
                int labelNumber = GetLabelNumber(row, col);

                TableCell tableCell = new TableCell();
                tableRow.Cells.Add(tableCell);
                // The cell ID holds the label number, not the row and column, so the client script
                // can find the cell for a given starting position.
                tableCell.ID = "startingPosition_" + labelNumber;                               //ids the location based on the label number into the start position                                                          
                tableCell.VerticalAlign = VerticalAlign.Middle;                                 //center vertical for "on" html label
                tableCell.Width = new Unit(m_columnWidth, UnitType.Pixel);                      //adjust col width
                
                tableCell.Style.Add("border-color", "#000000");
                tableCell.BorderWidth = 1;
                // Labels numbered below the starting position are skipped when printing, so they
                // are shown in grey.
                if (labelNumber < m_startingPosition)
                    tableCell.Style["background-color"] = "#888888";                            //these will not be printed
                else
                    tableCell.Style["background-color"] = "#FFFFFF";

                //make corners for ellipses and the specific case of rounded corners
                if (document.PageSetup.LabelShape == Shape.ELLIPSE ||
                    (document.PageSetup.LabelShape == Shape.ROUNDED_RECTANGLE &&
                    document.PageSetup.LabelCorners == Shape.ROUNDED_SHAPE_ALL_CORNERS))
                {
                    // border-radius on table cells shows only when borders are separate, not
                    // collapsed.
                    tblStartingPositionSelector.Style.Add("border-collapse", "separate");
                    tableCell.Style.Add("border-radius", m_cornerRadius.ToString(CultureInfo.InvariantCulture) + "px");          //standard
                    tableCell.Style.Add("-moz-border-radius", m_cornerRadius.ToString(CultureInfo.InvariantCulture) + "px");     //firefox, chrome
                    tableCell.Style.Add("-webkit-border-radius", m_cornerRadius.ToString(CultureInfo.InvariantCulture) + "px"); //safari                    
                }

                //add JS handling methods
                tableCell.Attributes.Add("onClick", "UpdateSelectedCell(" + labelNumber.ToString(CultureInfo.InvariantCulture) + ");");
                tableCell.Attributes.Add("onmouseover", "HighlightCell(this, true);");
                tableCell.Attributes.Add("onmouseout", "HighlightCell(this, false);");

                Label label = new Label();
                label.Style.Add("margin", "3px");
                label.Text = labelNumber.ToString();                        
                tableCell.Controls.Add(label);
                Common.CreateJavaScriptControlName(Page, GetType(), tableCell);
            }
        }        

    }//end WriteSelectorTable


    /// <summary>
    /// Maps a grid cell (row 0 at top, col 0 at left) to the label number printed there, based on
    /// the starting corner and fill direction. Example on 3 columns by 2 rows, upper right,
    /// horizontal: row 0 col 0 gives (3-0-1)+1+0 = 3. The result is always in 1..rows*columns, and
    /// each cell gets a different number.
    /// </summary>
    private int GetLabelNumber(int row, int col)
    {
        int width = m_documentColumns;
        int height = m_documentRows;

        int corner = (int)m_startingCorner;
        int direction = (int)m_startingPositionDirection;

        int labelNumber = 1;

        //these are the unique cases in which it indexing changes, see Help for detailed diagrams
        //these are based on the initial corner and stating direction.
        switch (corner * 2 + direction)
        {
            case (int)StartingCorners.ELT_UPPERLEFT * 2 + (int)StartingPositionDirections.HORIZONTAL:
                labelNumber = col + 1 + (row * width);
                break;
            case (int)StartingCorners.ELT_UPPERLEFT * 2 + (int)StartingPositionDirections.VERTICAL:
                labelNumber = row + 1 + (col * height);
                break;

            case (int)StartingCorners.ELT_UPPERRIGHT * 2 + (int)StartingPositionDirections.HORIZONTAL:
                labelNumber = (width - col - 1) + 1 + (row * width);
                break;
            case (int)StartingCorners.ELT_UPPERRIGHT * 2 + (int)StartingPositionDirections.VERTICAL:
                labelNumber = row + 1 + ((width - col - 1) * height);
                break;

            case (int)StartingCorners.ELT_LOWERLEFT * 2 + (int)StartingPositionDirections.HORIZONTAL:
                labelNumber = col + 1 + ((height - row - 1) * width);
                break;
            case (int)StartingCorners.ELT_LOWERLEFT * 2 + (int)StartingPositionDirections.VERTICAL:
                // Same as (height - row - 1) + 1, so row numbers count up from the bottom. Example
                // with 2 rows at col 0: the bottom row gives 1 and the top row gives 2.
                labelNumber = (height - row) + (col * height);
                break;

            case (int)StartingCorners.ELT_LOWERRIGHT * 2 + (int)StartingPositionDirections.HORIZONTAL:
                labelNumber = (width - col) + ((height - row - 1) * width);
                break;
            case (int)StartingCorners.ELT_LOWERRIGHT * 2 + (int)StartingPositionDirections.VERTICAL:
                labelNumber = (height - row) + ((width - col - 1) * height);
                break;
        }

        return labelNumber;
    }//end GetLabelNumber

}//end class
