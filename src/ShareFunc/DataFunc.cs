/*
 * Recursive helpers over a page's control tree: copying search inputs into the criteria
 * dictionary, resetting search fields, and toggling read-only or enabled state. Each walks every
 * descendant, not only direct children.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ShareFunc
{
    /// <summary>
    /// 畫面控制項共用處理
    /// </summary>
    public static class DataFunc
    {
        /// <summary>
        /// 查詢區的輸入值放入查詢條件(鍵為控制項ID去掉前綴 txt)，並帶入年度
        /// </summary>
        public static void SetSearchValue(Dictionary<string, string> searchValue, Control panel, string year)
        {
            MyLibrary.WebControlExt.GetControlsValue(panel, searchValue);
            // Set after the walk, so it overrides any Year value read from a control.
            searchValue["Year"] = year;
        }

        /// <summary>
        /// 清除查詢區：年度、單位、模式欄位回預設值，其餘清空
        /// </summary>
        public static void ClearCtrlsData(ControlCollection controls, int year, string unitNo, string mod)
        {
            foreach (Control c in controls)
            {
                TextBox t = c as TextBox;
                if (t != null)
                    t.Text = t.ID.EndsWith("Year") ? year.ToString() : t.ID.EndsWith("UnitNo") ? unitNo : t.ID.EndsWith("Mod") ? mod : "";
                ClearCtrlsData(c.Controls, year, unitNo, mod);
            }
        }

        public static void SetReadOnly(ControlCollection controls, bool editable)
        {
            foreach (Control c in controls)
            {
                // Only text boxes change; buttons and lists stay usable, unlike SetEnabled, which
                // affects every WebControl.
                if (c is TextBox) ((TextBox)c).ReadOnly = !editable;
                SetReadOnly(c.Controls, editable);
            }
        }

        public static void SetEnabled(ControlCollection controls, bool enabled)
        {
            foreach (Control c in controls)
            {
                if (c is WebControl) ((WebControl)c).Enabled = enabled;
                SetEnabled(c.Controls, enabled);
            }
        }
    }
}
