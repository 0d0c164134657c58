using System.Windows.Forms;

namespace Dalvonia.Forms.SQLRunNow
{
    public class ServerAuthentication : Form
    {
    }
}
