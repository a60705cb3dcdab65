using System;
using System.Windows.Forms;

namespace update_mitavan
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Update());
        }
    }
}
