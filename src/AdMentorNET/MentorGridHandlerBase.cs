using System;
using System.Data;
using System.Web.UI.WebControls;

namespace AdMentorNET
{
	/// <summary>
	/// What a MentorGridExt asks of the screen that uses it: how the edit controls fill a row, and
	/// whether and when a row may be deleted.
	/// </summary>
	public abstract class MentorGridHandlerBase
	{
		public abstract void OnEditControlsToRow(DataRow row, DataGrid oGrid, DataGridItem e, bool fIsInsert);
		public abstract void OnDeleteRowEvent(int nFldAuto);
		public abstract void OnNewRow(DataRow row);
		public abstract bool OnCanDeleteRow(DataGrid oGrid, DataGridItem e);
	}
}
