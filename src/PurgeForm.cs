using System;
using System.Windows.Forms;

namespace PurgeModifier
{
    /******************************************************
     * PurgeForm
     * The main window. The AAOBridge writes the status, the elapsed time and the progress
     * through the properties below; the Purge button runs one purge sample and turns into
     * Abort while it runs.
     ******************************************************/
    public partial class PurgeForm : Form
    {
        public PurgeForm()
        {
            InitializeComponent();
        }

        public bool PurgeButtonEnabled
        {
            get { return this.purgeButton.Enabled; }
            set { this.purgeButton.Enabled = value; }
        }

        public string PurgeButtonText
        {
            get { return this.purgeButton.Text; }
            set { this.purgeButton.Text = value; }
        }

        public string StatusLabelText
        {
            get { return this.statusLabel.Text; }
            set { this.statusLabel.Text = value; }
        }

        public string ElapsedTimeLabelText
        {
            get { return this.elapsedTimeLabel.Text; }
            set { this.elapsedTimeLabel.Text = value; }
        }

        public int ProgressBarValue
        {
            get { return this.progressBar.Value; }
            set { this.progressBar.Value = value; }
        }

        public int ProgressBarMax
        {
            get { return this.progressBar.Maximum; }
        }

        private void purgeButton_Click(object sender, EventArgs e)
        {
            //All callers get the bridge from the factory method
            AAOBridge aaoBridge = AAOBridge.StartAcquisitionSession();

            // While a purge runs the button shows Abort. StartOneSample is still pumping messages
            // inside the earlier click, and ends when the sample reports it was aborted.
            if (this.PurgeButtonText == "Abort")
            {
                aaoBridge.AbortAcquisition();
                return;
            }

            this.PurgeButtonEnabled = false;
            this.StatusLabelText = Helper.PurgeStatus(PURGE_STATUS.Initializing);

            aaoBridge.GetQueueServerModeBeforePurge();
            aaoBridge.TuneQueue();

            aaoBridge.CreateBatch();
            aaoBridge.AddSet(Helper.purgeSetName);
            aaoBridge.SetBatchSetLevelMethodName(aaoBridge.AcquisitionMethodPath + Helper.purgeMethodName);
            aaoBridge.AddSample();
            aaoBridge.SetSampleName(Helper.purgeSampleName);
            aaoBridge.SetDataFileName(Helper.purgeDataFileName);
            aaoBridge.SubmitBatch();

            aaoBridge.expectedTimeSeconds = Helper.purgeExpectedTimeSeconds;
            aaoBridge.StartOneSample();

            // The queue goes back to normal mode only when it was in normal mode before the purge
            if (aaoBridge.qServerModeBeforePurge == Interop.AAO.QSERVER_MODE.QS_NORMAL)
            {
                aaoBridge.NormalQueue();
            }
        }
    }
}
