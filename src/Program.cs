using System;
using System.Windows.Forms;

namespace ElnoDor
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new KSMC());
        }
    }
}
