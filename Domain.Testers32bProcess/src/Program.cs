/*
 * Constructs the rig form, then runs a message loop with no main form.
 */
using System.Windows.Forms;

namespace EvraRen.Domain.Testers {

    class Program {
        static void Main() {
            new TesRigForm();
            Application.Run();
        }
    }
}
