// The system's grid view: a grid view whose row context menu a derived view fills in ShowRowMenu.
using DevExpress.XtraGrid.Views.Grid;

namespace Seagull.BtSystem.DevExpressUtil
{
    public class SGridView : GridView
    {
        public SGridView()
        {
            PopupMenuShowing += new PopupMenuShowingEventHandler(ShowRowMenu);
        }

        protected virtual void ShowRowMenu(object sender, PopupMenuShowingEventArgs e)
        {
        }
    }
}
