/*
 * Gives a DataGrid list, add, edit and delete over one table, keyed by an integer field, and hands
 * each screen's own fields to a MentorGridHandlerBase. The constructor hooks the grid's Load and
 * ItemCreated events, so it must run before they fire. The grid fills on the first request only
 * and is rebuilt from view state on postbacks. ItemCreated re-adds the buttons each time items are
 * built, which lets their Click events reach the handlers below. Each handler changes
 * EditItemIndex or the table and then rebinds. A new row is a row with key -1 that is inserted and
 * saved as new.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Cynelio.Database;

namespace AdMentorNET
{
	/// <summary>
	/// Wires a DataGrid to a table, keyed by one field, with a handler for the screen's own fields:
	/// it lists the rows and adds the New, Edit, Delete, Update and Cancel buttons and their work.
	/// Adding shows a row with the key -1 in edit mode. The grid keeps the state across postbacks.
	/// </summary>
	public class MentorGridExt
	{
		private DataGrid m_oGrid;
		private MentorGridHandlerBase m_oHandler;
		private string m_strTable;
		private string m_strKeyField;
		private string m_strFirstHeader;
		private string m_strItemName;
		private string m_strWhere;
		private string m_strOrderBy;
		private bool m_fAllowNew;
		private bool m_fAllowDelete;

		public MentorGridExt(DataGrid oGrid, MentorGridHandlerBase oHandler, string strTable, string strKeyField, string strFirstHeader,
			string strItemName, string strWhere, string strOrderBy, bool fAllowNew, bool fAllowDelete)
		{
			m_oGrid = oGrid;
			m_oHandler = oHandler;
			m_strTable = strTable;
			m_strKeyField = strKeyField;
			m_strFirstHeader = strFirstHeader;
			m_strItemName = strItemName;
			m_strWhere = strWhere;
			m_strOrderBy = strOrderBy;
			m_fAllowNew = fAllowNew;
			m_fAllowDelete = fAllowDelete;
			// DataKeys then holds each row's key, and the Update and Delete handlers read it by
			// item index.
			m_oGrid.DataKeyField = strKeyField;
			m_oGrid.ItemCreated += new DataGridItemEventHandler(this.oGrid_ItemCreated);
			m_oGrid.Load += new EventHandler(this.oGrid_Load);
		}

		private void oGrid_Load(object sender, EventArgs e)
		{
			// On postbacks the rows come from view state, and a button handler rebinds after its
			// change.
			if (!m_oGrid.Page.IsPostBack)
			{
				BindGrid(false);
			}
		}

		private void BindGrid(bool fAdd)
		{
			// The table name, filter and order are pasted into the SQL as given. An empty filter
			// or order adds no clause.
			string strSQL = "select * from " + m_strTable;
			if (m_strWhere != "") strSQL += " where " + m_strWhere;
			if (m_strOrderBy != "") strSQL += " order by " + m_strOrderBy;
			IDbConnection oConn = AdMentorDatabase.GetConnection();
			DataTable dt = MentorDBExecutor.GetTable(oConn, strSQL);
			oConn.Close();
			oConn.Dispose();
			// The added row goes in at index 0 with key -1, and index 0 is opened for editing. Its
			// Update later selects key -1, finds no row, and so inserts.
			if (fAdd)
			{
				DataRow drNew = dt.NewRow();
				drNew[m_strKeyField] = -1;
				dt.Rows.InsertAt(drNew, 0);
				m_oGrid.EditItemIndex = 0;
			}
			m_oGrid.Columns[0].HeaderText = m_strFirstHeader;
			m_oGrid.DataSource = dt;
			m_oGrid.DataBind();
		}

		private Button AddButton(TableCell oCell, string strText, EventHandler oClick)
		{
			Button objBtn = new Button();
			objBtn.CssClass = "Button";
			objBtn.Text = strText;
			objBtn.Click += oClick;
			oCell.Controls.Add(objBtn);
			return objBtn;
		}

		private void oGrid_ItemCreated(object sender, DataGridItemEventArgs e)
		{
			// The last two columns hold the row buttons: Edit and Update go in the next to last,
			// Delete and Cancel in the last.
			int nLast = m_oGrid.Columns.Count - 1;
			switch (e.Item.ItemType)
			{
				case ListItemType.Header:
					// New shows only while no row is being edited, so only one row is open at a
					// time.
					if (m_fAllowNew && m_oGrid.EditItemIndex == -1)
					{
						// The cell's own header text is not shown once it holds controls.
						e.Item.Cells[0].Controls.Add(new LiteralControl(m_strFirstHeader + " "));
						AddButton(e.Item.Cells[0], "New " + m_strItemName, new EventHandler(this.btnNew_Click));
					}
					break;
				case ListItemType.Item:
				case ListItemType.AlternatingItem:
					// Rows not being edited get no buttons while another row is open.
					if (m_oGrid.EditItemIndex == -1)
					{
						AddButton(e.Item.Cells[nLast - 1], "Edit", new EventHandler(this.btnEdit_Click));
						if (m_fAllowDelete)
						{
							AddButton(e.Item.Cells[nLast], "Delete", new EventHandler(this.btnDelete_Click)).Attributes.Add("onclick", "return confirm('Are you sure you want to delete this " + m_strItemName + "?');");
						}
					}
					break;
				case ListItemType.EditItem:
					AddButton(e.Item.Cells[nLast - 1], "Update", new EventHandler(this.btnUpdate_Click));
					// Cancel skips page validation, so validators in the open row cannot block it.
					AddButton(e.Item.Cells[nLast], "Cancel", new EventHandler(this.btnCancel_Click)).CausesValidation = false;
					break;
			}
		}

		private void btnNew_Click(object sender, EventArgs e)
		{
			BindGrid(true);
		}

		private void btnEdit_Click(object sender, EventArgs e)
		{
			// The button's NamingContainer is the grid row that holds it, which gives the index to
			// open.
			m_oGrid.EditItemIndex = ((DataGridItem)((Button)sender).NamingContainer).ItemIndex;
			BindGrid(false);
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			m_oGrid.EditItemIndex = -1;
			BindGrid(false);
		}

		private void btnUpdate_Click(object sender, EventArgs e)
		{
			DataGridItem itm = m_oGrid.Items[m_oGrid.EditItemIndex];
			// For a row added by New this is -1, so the updater finds no row and IsNewRecord is
			// true.
			int nKey = Convert.ToInt32(m_oGrid.DataKeys[itm.ItemIndex]);
			IDbConnection oConn = AdMentorDatabase.GetConnection();
			MentorDBUpdater oUpdater = new MentorDBUpdater(oConn, "select * from " + m_strTable + " where " + m_strKeyField + "=" + nKey.ToString());
			if (oUpdater.IsNewRecord)
			{
				// OnNewRow runs before the edit controls are copied in, so the screen can set
				// defaults that the copy may then overwrite.
				m_oHandler.OnNewRow(oUpdater.Row);
			}
			m_oHandler.OnEditControlsToRow(oUpdater.Row, m_oGrid, itm, oUpdater.IsNewRecord);
			oUpdater.Save();
			oConn.Close();
			oConn.Dispose();
			m_oGrid.EditItemIndex = -1;
			BindGrid(false);
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			DataGridItem itm = (DataGridItem)((Button)sender).NamingContainer;
			// The handler may refuse, for example while other rows still use this one. The grid is
			// rebound either way, so a refused row stays listed.
			if (m_oHandler.OnCanDeleteRow(m_oGrid, itm))
			{
				int nKey = Convert.ToInt32(m_oGrid.DataKeys[itm.ItemIndex]);
				IDbConnection oConn = AdMentorDatabase.GetConnection();
				IDbCommand cmd = oConn.CreateCommand();
				cmd.CommandText = "delete from " + m_strTable + " where " + m_strKeyField + "=?";
				cmd.Parameters.Add(MentorDBCreateClass.CreateVarcharParameter(oConn, "@key", 11, nKey.ToString()));
				cmd.ExecuteNonQuery();
				oConn.Close();
				oConn.Dispose();
				// Runs only after the delete has been executed, with the deleted key.
				m_oHandler.OnDeleteRowEvent(nKey);
			}
			BindGrid(false);
		}
	}
}
