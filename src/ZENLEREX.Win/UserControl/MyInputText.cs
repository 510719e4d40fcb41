/*
 * Builds a captioned text box from one style row, and fills in other fields when the user leaves
 * it after a change. On leave, the lookup SQL runs with @Value set to the trimmed input and every
 * other parameter taken from the same-named control on the form. Each result column is then
 * written into the control of that name, and TextChangedLeave is raised afterwards.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Win.UserControl
{
	/// <summary>
	/// 带标题的录入框：按录入样式建立，离开时若内容改变则按校验语句带出相关录入框
	/// </summary>
	public class MyInputText : System.Windows.Forms.UserControl
	{
		#region 变量
		private Label labelCaption = new Label();
		private TextBox textBoxInput = new TextBox();
		private string sEnterText = "";
		private string sValidityValue = string.Empty;
		private string sLookupSql;
		private bool bRequired;
		#endregion

		public event EventHandler TextChangedLeave;

		public MyInputText(DataRow drStyle)
		{
			this.Name = drStyle["ObjectCode"].ToString();
			this.labelCaption.Text = drStyle["Caption"].ToString();
			this.Visible = drStyle["IsVisible"].ToString() == "True";
			this.bRequired = drStyle["IsRequired"].ToString() == "True";
			this.sLookupSql = drStyle["LookupSql"].ToString();
			this.Size = new System.Drawing.Size(215, 24);
			this.labelCaption.SetBounds(0, 4, 70, 20);
			this.textBoxInput.SetBounds(72, 0, 140, 20);
			this.Controls.Add(this.labelCaption);
			this.Controls.Add(this.textBoxInput);
			// The text on entry is kept so that leaving without a change does nothing, not even
			// raising TextChangedLeave.
			this.textBoxInput.Enter += (sender, e) => this.sEnterText = this.Text;
			this.textBoxInput.Leave += new EventHandler(this.textBoxInput_Leave);
		}

		#region 属性
		public override string Text
		{
			get { return this.textBoxInput.Text; }
			set { this.textBoxInput.Text = value; }
		}

		public string TextBoxText
		{
			get { return this.textBoxInput.Text; }
			set { this.textBoxInput.Text = value; }
		}

		public string Caption
		{
			get { return this.labelCaption.Text; }
		}

		public bool Required
		{
			get { return this.bRequired; }
		}

		public bool ReadOnly
		{
			set { this.textBoxInput.ReadOnly = value; }
		}

		/// <summary>
		/// 校验通过的值，未校验或校验不到时为空串
		/// </summary>
		public string ValidityValue
		{
			get { return this.sValidityValue; }
			set { this.sValidityValue = value; }
		}
		#endregion

		/// <summary>
		/// 校验语句的参数：@Value为录入值，其余取窗体上同名录入框的内容
		/// </summary>
		internal static object FieldValue(Control sender, string sName, object oValue)
		{
			if (sName == "Value") return oValue;
			// The search covers the whole form, nested controls included, and takes the first
			// match. A name with no control gives null, which binds as DBNull.
			Control[] c = sender.FindForm().Controls.Find(sName, true);
			return c.Length > 0 ? c[0].Text : null;
		}

		private void textBoxInput_Leave(object sender, EventArgs e)
		{
			if (this.Text == this.sEnterText) return;
			if (this.sLookupSql != "")
			{
				string sValue = this.Text.Trim();
				DataTable dt = DataBase.Query(this.sLookupSql, name => FieldValue(this, name, sValue));
				// The value counts as valid only when it is non-empty and the lookup returns a
				// row. For example, input "A01" with no rows leaves ValidityValue empty and clears
				// every target field.
				this.sValidityValue = sValue != "" && dt.Rows.Count > 0 ? sValue : string.Empty;
				foreach (DataColumn dc in dt.Columns)
				{
					Control[] c = this.FindForm().Controls.Find(dc.ColumnName, true);
					// The control itself is skipped, so a result column with its own name cannot
					// overwrite the input. Values come from the first row only.
					if (c.Length > 0 && c[0] != this)
						c[0].Text = this.sValidityValue == string.Empty ? "" : dt.Rows[0][dc].ToString();
				}
			}
			if (this.TextChangedLeave != null) this.TextChangedLeave(this, e);
		}
	}
}
