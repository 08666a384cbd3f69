// Stand-in for System.Hardware, the handheld's hardware library: only the member the program calls.
namespace System
{
    using System.Windows.Forms;

    public class Hardware
    {
        /// <summary>
        /// On the device the Today screen comes up over the program. Here every open form of the
        /// program is hidden; the program's own show() brings a form back.
        /// </summary>
        public void ShowTodayScreen()
        {
            foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
                form.Hide();
        }
    }
}
