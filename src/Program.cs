/*
 * Starts an acquisition session and shows a message and quits if it cannot connect or no hardware
 * profile is active. Otherwise it gives the window to the bridge, starts the bridge's two polling
 * timers, runs the window and then ends the session.
 */
using System;
using System.Windows.Forms;

namespace PurgeModifier
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            AAOBridge aaoBridge;
            try
            {
                aaoBridge = AAOBridge.StartAcquisitionSession();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not connect to the acquisition program (" + ex.Message + ").", "Purge Modifier");
                return;
            }
            // null: no hardware profile is active, and the session is already logged off
            if (aaoBridge == null)
            {
                MessageBox.Show("No hardware profile is active. Activate one and start again.", "Purge Modifier");
                return;
            }

            PurgeForm purgeForm = new PurgeForm();
            aaoBridge.SetPurgeForm(purgeForm);
            aaoBridge.SetupQueueStatusTimer();
            aaoBridge.SetupHardwareProfileTimer();
            Application.Run(purgeForm);
            // Reached once the window closes, whether the user closes it or the bridge does, so
            // the session is stopped after every run that got this far.
            AAOBridge.StopAcquisitionSession();
        }
    }
}
