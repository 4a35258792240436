// Stand-in for Mosaico.exe, the estimating program that CSCmdMosaico starts from the server's folder:
// an empty window titled Mosaico.
using System;
using System.Windows.Forms;

namespace Mosaico
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form { Text = "Mosaico" });
        }
    }
}
