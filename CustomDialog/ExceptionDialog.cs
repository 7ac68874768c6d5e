using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ElreVan.CustomDialog
{
    // To display the detailed exception to the user (in order to avoid code duplication)
    public partial class ExceptionDialog : Form
    {
        public ExceptionDialog()
        {
            InitializeComponent();
        }

        public void SetExceptionMessage(string exceptionMessage) // Environment Info + Exception
        {
            tbExceptionMessage.Text = exceptionMessage;
            // Puts the caret at the start with nothing highlighted, so the message shows from its
            // first line.
            tbExceptionMessage.Select(0, 0);
            // Focus goes to OK so the read-only text boxes don't hold focus and Enter closes the
            // dialog. As the active control it takes focus once shown, as Focus() can't before.
            ActiveControl = btOk;
        }

        public void SetExceptionTraceStack(string exceptionTraceStack) // Environment Info + Exception
        {
            tbExceptionTraceStack.Text = exceptionTraceStack;
            ActiveControl = btOk;
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            this.Close();
        }

    }

}
