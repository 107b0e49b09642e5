/*
 * Collects text and hidden-field values into a dictionary by walking the control tree depth first.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MyLibrary
{
    public static class WebControlExt
    {
        /// <summary>
        /// 取得容器內輸入控制項的值，鍵為控制項ID去掉前綴(txtMemo => Memo)
        /// </summary>
        public static void GetControlsValue(Control container, Dictionary<string, string> values)
        {
            foreach (Control c in container.Controls)
            {
                if (c.ID != null && (c is ITextControl || c is HiddenField))
                    values[c.ID.Substring(3)] = c is HiddenField ? ((HiddenField)c).Value : ((ITextControl)c).Text;
                GetControlsValue(c, values);
            }
        }
    }
}
