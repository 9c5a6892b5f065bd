using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using Interop.AAO;
using Interop.AAOBatch;
using Interop.SampleStatusServer;

namespace PurgeModifier
{
    /// <summary>
    /// The last two members have fixed values 7 and 8, so code that stores or compares these as
    /// numbers keeps working if members are added above them.
    /// </summary>
    public enum PURGE_STATUS
    {
        QueueBusy,
        Initializing,
        Purging,
        Ready,
        Complete,
        Aborted,
        Error = 7,
        DMSNotInstalled = 8
    }

    /******************************************************
     * AAOBridge
     * This is the class to interact with Analyst's AAO. The AAO is the interface to access
     * the Analyst software. It is manually created and event handlers are assigned after
     * the object is allocated.
     * Note: Due to COM event handler issues the AAO needs to be a singleton class and only
     * instantiated and used within one thread. All callers need to get it from the factory
     * method.
     ******************************************************/  
    public partial class AAOBridge
    {
        //AAO.  Needed to use this class to any success.
        //AnalystAccessObjectClass class must be used to create an instance of the class 
        private static AnalystAccessObjectClass analystCOMObject = null;
        //The singleInstanceOfAAOBridge is used so there is only one thread accessing Analyst.  If there were more 
        //than one thread accessing Analyst with events being triggered Analyst would crash.
        private static AAOBridge singleInstanceOfAAOBridge = null;

        //Needed for the AAO startup functions.  
        protected IAAO_Startup aao;
        //Needed for the AAO Batch Object
        protected AAOBatchObj AAOBatchObj;
        //Needed for the AAO Batch Processing Object
        protected IAAO_Batch analystBatch;
        //All the batches parameters should be set with the AAO batch object
        private IAAO_BatchSetObj AAOBatchSet;
        private IAAO_BatchSampleObj AAOBatchSample;
        //The batch must return a setIndex
        private int set1Index;
        //The batch must return a sampleIndex
        private int sampleIndex;
        //Hardware profile used in the queue
        private string[] hwProfile;
        private Interop.AAO.QSERVER_STATUS qServerStatus;
        private Interop.AAO.QSERVER_MODE qServerMode;
        public Interop.AAO.QSERVER_MODE qServerModeBeforePurge;
        //The sample current status
        private SAMPLE_STATUS sampleStatus;

        public PurgeForm purgeForm = null;
        private System.Windows.Forms.Timer elapsedTimer = null;
        public double expectedTimeSeconds;
        private DateTime purgeStartTime;
        private DateTime purgeCurrentTime;

        private Queue<Interop.SampleStatusServer.QSERVER_STATUS> qServerStateQueue = new Queue<Interop.SampleStatusServer.QSERVER_STATUS>();
        private Queue<SAMPLE_STATUS> sampleStatusQueue = new Queue<SAMPLE_STATUS>();

        private System.Windows.Forms.Timer queueServerStatusTimer = null;
        private System.Windows.Forms.Timer hardwareProfileTimer = null;

        /// <summary>
        /// StartAcquisitionSession is the only way to get an instance of the AAOBridge
        /// It implements the singleton pattern. If there is only one instance of AAOBridge
        /// then it references that instance or it creates a new instance and logs on to Analyst 
        /// Headless.
        /// </summary>
        /// <returns></returns>
        public static AAOBridge StartAcquisitionSession()
        {
            // Only a call with no live instance creates the COM object and logs on. Later calls
            // return the existing instance without checking the hardware profile again.
            if (singleInstanceOfAAOBridge == null)
            {
                try
                {
                    //Create an Analyst instance that is logged on to in Headless mode
                    analystCOMObject = new AnalystAccessObjectClass();
                    singleInstanceOfAAOBridge = new AAOBridge(analystCOMObject);
                    // Event handlers are attached before logon, so the hardware profile event that
                    // follows logon can fill hwProfile. HardwareProfileAvailable waits on that
                    // field.
                    SubscribeEventHandlers();
                    singleInstanceOfAAOBridge.LogonToAAO();
                    // if the profile is unavailable - return a null instance - the caller should be checking this
                    if (!HardwareProfileAvailable())
                    {
                        // At this point the session has already been logged off. The caller gets
                        // null, and the instance is dropped so the next call logs on again.
                        singleInstanceOfAAOBridge = null;
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while creating, subscribing or logging on is reported as this
                    // one generic message, with the cause as its inner exception. The half-built
                    // instance is dropped so the next call starts again.
                    singleInstanceOfAAOBridge = null;
                    throw new Exception( "FailedToConnectToAnalyst", ex);
                }
            }

            return singleInstanceOfAAOBridge;
        }

        public void SetPurgeForm(PurgeForm purgeFrm)
        {
            purgeForm = purgeFrm;
        }

        /// <summary>
        /// HardwareProfileAvailable
        /// This method synchronized the hardware profile to the Analyst AAO instance
        /// The hardware profile take some time to load.
        /// </summary>
        /// <returns></returns>
        private static bool HardwareProfileAvailable()
        {
            // wait for the hardware profile to arrive
            for (int sleepCount = 0; singleInstanceOfAAOBridge.hwProfile == null && sleepCount < 300; sleepCount++)
            {
                // Each pass sleeps 50 ms and then pumps messages so COM events can arrive. At most
                // 300 passes gives a wait of about 15 seconds (300 × 50 ms).
                ThreadSleep(50);
            }

            // an empty profile means no hardware profile is active
            if (singleInstanceOfAAOBridge.hwProfile.Length == 0)
            {
                // With no active profile, the session is logged off before the caller is told it
                // is unavailable.
                singleInstanceOfAAOBridge.LogOffOfAAO();
                return false;
            }
            return true;
        }

        /// <summary>
        /// ThreadSleep
        /// simple Application.DoEvents wrapper - not sure why, hold over
        /// </summary>
        /// <param name="sleepTimeOut"></param>
        private static void ThreadSleep(int sleepTimeOut)
        {
            System.Threading.Thread.Sleep(sleepTimeOut);
            // DoEvents lets queued COM events and timer ticks run on this thread. Every wait loop
            // in this class depends on it to see status changes.
            Application.DoEvents();
        }

        /// <summary>
        /// ProjectPath.
        /// Simple property to return the root of the project directory path
        /// </summary>
        public string CurrentProjectPath
        {
            // For example, a root of "D:\Data" and a project "P1" give "D:\Data\P1".
            get { return ProjectRoot + @"\" + CurrentProject; }
        }

        public string AcquisitionMethodPath
        {
            get { return CurrentProjectPath + @"\Acquisition Methods\"; }
        }

        /// <summary>
        /// StopAcquisitionSession
        /// This method logs off of AAO and resets the singleton instance variable to null
        /// </summary>
        public static void StopAcquisitionSession()
        {
            if (singleInstanceOfAAOBridge != null)
            {
                singleInstanceOfAAOBridge.LogOffOfAAO();
                // sleep to give AAO a chance to clean up before we release the reference.
                System.Threading.Thread.Sleep(500);
                singleInstanceOfAAOBridge = null;
            }
        }

        /// <summary>
        /// AAO handle
        /// The AAO handle is created when the instance is logged on.  The handle is the referenced
        /// by the AAO object to all other method calls.  Since we are using the AAO object in 
        /// headless mode the handle will always be blank.
        /// </summary>
        protected string aaoHandle = string.Empty;
        protected string batchName = string.Empty;
        protected string projectRoot = string.Empty;
        protected string currentProjectName = string.Empty;

        private AAOBridge(Interop.AAO.IAAO_Startup aao)
        {
            this.aao = aao;
        }

        private void LogonToAAO()
        {
            const string EMPTY = "";
            // check security mode and add "loggedonuser" to MixMode - this avoids cosmetic Windows error message
            string userName = null;
            string curComputerName = SystemInformation.ComputerName;
            int iMode = -1;

            iMode = aao.GetSecurityMode(curComputerName);
            // Security mode 2 uses the mixed-mode logged-on argument. Every other mode logs on
            // with empty arguments.
            if (iMode == 2)
            {
                string args = "PurgeModifier /MixedModeLoggedOn";
                aaoHandle = aao.Logon(EMPTY, EMPTY, EMPTY, EMPTY, args, ref userName);
            }
            else
            {
                aaoHandle = aao.Logon(EMPTY, EMPTY, EMPTY, EMPTY, EMPTY, ref userName);
            }
            currentProjectName = aao.GetAnalystProject(aaoHandle, ref projectRoot);
            // The project is pushed back to AAO only when Analyst reports a non-empty project
            // name.
            if (currentProjectName != "")
            {
                aao.SetAAOProject(aaoHandle, projectRoot, currentProjectName);
            }
        }

        public String CurrentProject
        {
            get
            {
                return currentProjectName;
            }
            set
            {
                currentProjectName = value;
                // Each assignment calls SetAAOProject with the current root, so the AAO project
                // always follows this property.
                aao.SetAAOProject(aaoHandle, projectRoot, currentProjectName);
            }
        }

        public String ProjectRoot
        {
            get
            {
                return projectRoot;
            }
            set
            {
                projectRoot = value;
                aao.SetAAOProject(aaoHandle, projectRoot, currentProjectName);
            }
        }

        private void AAOEventHardwareProfile(object hwp)
        {
            // A zero-length array means no profile is active. Null means no event has arrived yet.
            hwProfile = (string[])hwp;
        }

        private void AAOEventProjectChange(object project)
        {
            // Project changes reported by Analyst go through the setter, which pushes them back to
            // AAO.
            CurrentProject = project.ToString();
        }

        private void LogOffOfAAO()
        {
            aao.Logoff(aaoHandle);
        }

        public void CreateBatch()
        {
            AAOBatchObj = null;

            // The batch interface is the same COM object cast to another interface. No new object
            // is created.
            analystBatch = (IAAO_Batch)this.aao;
            //create batch object for saving to the queues
            AAOBatchObj = (AAOBatchObj) analystBatch.CreateBatch(aaoHandle);
        }

        public void SubmitBatch()
        {
            try
            {
                IAAO_Batch tempAnalystBatch;
                tempAnalystBatch = (IAAO_Batch)this.aao;
                tempAnalystBatch.SubmitBatch(aaoHandle, AAOBatchObj);

            }
            catch (Exception ex)
            {
                // Rethrowing with "throw ex" resets the stack trace to this method.
                throw ex;
            }
        }
        // Set the Owner
        public void SetOwner(string ownerName)
        {
            ((IAAO_BatchObj)AAOBatchObj).Owner = ownerName;
 
        }

        public void ConfigureBatch()
        {
            analystBatch.ConfigureBatch(aaoHandle, AAOBatchObj);
        }

        public void SaveBatch()
        {
            analystBatch.SaveBatch(aaoHandle, batchName, AAOBatchObj);
        }

        public void AddSet(string setName)
        { 
            // AddSet must be called before any set-level setter, because they all index by
            // set1Index.
            AAOBatchSet = (IAAO_BatchSetObj)AAOBatchObj;
            set1Index = AAOBatchSet.AddSet(setName);
        }

        public void SetBatchSetLevelMethodName(string methodName)
        {
            AAOBatchSet.SetLevelMethodName[set1Index] = methodName;
        }

        public void AddSample()
        {
            // AddSample must follow AddSet. The sample setters use set1Index together with the
            // sampleIndex returned here.
            AAOBatchSample = (IAAO_BatchSampleObj)AAOBatchObj;
            sampleIndex = AAOBatchSample.AddSample(set1Index);
        }

        public void SetDataFileName(string dataFileName)
        {
            AAOBatchSample.DatafileName[set1Index, sampleIndex] = dataFileName;
        }

        public void SetSampleName(string sampleName)
        {
            AAOBatchSample.SampleName[set1Index, sampleIndex] = sampleName;
        }

        public void SetBatchName(string batchName)
        {
            this.batchName = batchName;
        }

        /// <summary>
        /// UseMultipleMethods.  Use if multiple Methods will be used 
        /// in a Set or just one Method.
        /// </summary>
        /// <param name="multipleMethod"></param>
        public void UseMultipleMethods(int multipleMethod)
        {
            AAOBatchSet.UseMultipleMethods[set1Index] = multipleMethod;
        }

        /// <summary>
        /// SampleGroup.  Sets if samples are within another sample.
        /// Autoincremented. If at the beginning sample add 0 for grouping.
        /// </summary>
        /// <param name="sampleGroup"></param>
        public void SetSampleGroup(int sampleGroup)
        {
            AAOBatchSample.SampleGroup[set1Index, sampleIndex] = sampleGroup;
        }

        public void UseTemplateMethod(int templateMethod)
        {
            AAOBatchSet.UseTemplateMethod[set1Index] = templateMethod;
        }

        public void SetQuantMethodName(string quantMethodName)
        {
            AAOBatchSet.QuantMethod[set1Index] = quantMethodName;
        }

        /// <summary>
        /// Code for PurgeModifier
        /// </summary>
        public void Sleep(int totalSleepCount, int sleepTimeOut)
        {
            // The total wait is totalSleepCount × sleepTimeOut ms, with messages pumped after each
            // step. For example, Sleep(10, 20) waits about 200 ms.
            for (int i = 0; i < totalSleepCount; i ++)
            {
                ThreadSleep(sleepTimeOut);
            }
        }

        public void StartOneSample()
        {
            try
            {
                IAAO_Acquire acq;
                acq = (IAAO_Acquire)this.aao;

                // Polling is paused during the purge, so PollQueueServerStatus cannot overwrite
                // the status label or read queue status at the same time. Every exit path below
                // restarts it.
                queueServerStatusTimer.Stop();

                bool done = false;
                // Old queue-state events are discarded, so only transitions caused by the Ready
                // call below are acted on.
                qServerStateQueue.Clear();

                GetQueueServerStatus();

                if (qServerStatus != Interop.AAO.QSERVER_STATUS.QS_READY)
                {
                    acq.Ready(aaoHandle);

                    int readyWaitCount = 0;
                    do
                    {
                        // The queues are filled only by COM event handlers, and those run during
                        // the message pumping inside Sleep.
                        Sleep(10, 20);

                        if (qServerStateQueue.Count > 0)
                        {
                            Interop.SampleStatusServer.QSERVER_STATUS status = qServerStateQueue.Dequeue();
                            if (status == Interop.SampleStatusServer.QSERVER_STATUS.QS_READY)
                            {
                                done = true;
                            }
                            else if (status == Interop.SampleStatusServer.QSERVER_STATUS.QS_WAITING)
                            {
                                // A queue that goes to waiting instead of ready is treated as a
                                // failed start.
                                StartOneSampleError(false);
                                return;
                            }

                            // A ready-to-tune sample status also ends the wait, even when the
                            // queue event was not ready.
                            if (sampleStatus == SAMPLE_STATUS.SAMPLE_READY_TO_TUNE)
                            {
                                done = true;
                            }
                        }
                    }
                    while (done == false && ++readyWaitCount < 75);

                    // A queue that does not report ready within about 15 seconds (75 × 200 ms) is
                    // a failed start too.
                    if (done == false)
                    {
                        StartOneSampleError(false);
                        return;
                    }
                }

                acq.StartSample(aaoHandle);

                purgeForm.PurgeButtonEnabled = true;
                purgeForm.PurgeButtonText = "Abort";

                // The sample queue is cleared after StartSample, so the wait loop below acts on
                // events that arrive after this point.
                sampleStatusQueue.Clear();
                done = false;

                do
                {
                    Sleep(10, 20);
                    if (sampleStatusQueue.Count > 0)
                    {
                        SAMPLE_STATUS status = sampleStatusQueue.Dequeue();
                        if (status == SAMPLE_STATUS.SAMPLE_ACQUIRING)
                        {
                            done = true;
                        }
                        else if (status == SAMPLE_STATUS.SAMPLE_ABORTED || status == SAMPLE_STATUS.SAMPLE_ABORTING)
                        {
                            // Abort during start-up goes back to the idle state. The elapsed timer
                            // has not been created yet.
                            purgeForm.StatusLabelText = Helper.PurgeStatus(PURGE_STATUS.Aborted);
                            queueServerStatusTimer.Start();
                            purgeForm.PurgeButtonText = "Purge";
                            return;
                        }
                        else if (status == SAMPLE_STATUS.SAMPLE_ERROR)
                        {
                            StartOneSampleError(false);
                            return;
                        }
                    }
                }
                while (done == false);

                purgeForm.StatusLabelText = Helper.PurgeStatus(PURGE_STATUS.Purging);

                // stop the queue and set the abort button early
                // this prevents additional samples from getting into the queue while we have
                // started the purge sample, so it will always be the last sample in the queue.
                acq.StopQueue(aaoHandle);
                purgeForm.PurgeButtonEnabled = true;
                purgeForm.PurgeButtonText = "Abort";

                // A new timer is created for each purge. It is disposed on completion, on abort
                // and on error.
                elapsedTimer = new System.Windows.Forms.Timer();
                elapsedTimer.Tick += new EventHandler(TimeEventProcessor);
                elapsedTimer.Interval = 1000;
                this.purgeStartTime = DateTime.Now;
                elapsedTimer.Start();

                done = false;

                do
                {
                    Sleep(10, 20);
                    if (sampleStatusQueue.Count > 0)
                    {
                        SAMPLE_STATUS status = sampleStatusQueue.Dequeue();
                        if (status == SAMPLE_STATUS.SAMPLE_COMPLETE)
                        {
                            // On completion the bar is forced to its maximum, whatever the
                            // elapsed-time estimate showed.
                            this.purgeForm.ProgressBarValue = this.purgeForm.ProgressBarMax;
                            this.purgeForm.StatusLabelText = Helper.PurgeStatus(PURGE_STATUS.Complete);
                            done = true;
                        }
                        else if (status == SAMPLE_STATUS.SAMPLE_ABORTED || status == SAMPLE_STATUS.SAMPLE_ABORTING)
                        {
                            this.purgeForm.StatusLabelText = Helper.PurgeStatus(PURGE_STATUS.Aborted);
                            done = true;
                        }
                        else if (status == SAMPLE_STATUS.SAMPLE_ERROR)
                        {
                            // This path passes true because the elapsed timer exists at this stage
                            // and must be stopped.
                            StartOneSampleError(true);
                            return;
                        }
                    }
                }
                while (done == false);

                elapsedTimer.Stop();
                elapsedTimer.Dispose();
                // Polling resumes only after the purge has finished or been aborted.
                queueServerStatusTimer.Start();
                purgeForm.PurgeButtonText = "Purge";

            }
            catch (Exception ex)
            {
                queueServerStatusTimer.Start();
                throw ex;
            }
        }

        private void StartOneSampleError(bool stopTimer)
        {
            try
            {
                if (stopTimer)
                {
                    elapsedTimer.Stop();
                    elapsedTimer.Dispose();
                }
                purgeForm.StatusLabelText = Helper.PurgeStatus(PURGE_STATUS.Error);
                // The dialog is modal, so polling restarts only after the user closes it.
                MessageBox.Show(Helper.purgeFailedMessage, "Purge Modifier");
                queueServerStatusTimer.Start();
                purgeForm.PurgeButtonEnabled = true;
                purgeForm.PurgeButtonText = "Purge";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void TimeEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            this.purgeCurrentTime = DateTime.Now;
            TimeSpan diff = this.purgeCurrentTime - this.purgeStartTime;
            // Only the Hours, Minutes and Seconds components are shown, so whole days are not
            // included. For example, 1 h 2 min 5 s shows "01:02:05".
            this.purgeForm.ElapsedTimeLabelText = diff.Hours.ToString("D2") + ":" + diff.Minutes.ToString("D2") + ":" + diff.Seconds.ToString("D2");

            // Progress is a percentage of the expected run time. For example, 90 s elapsed of 180
            // s expected gives 50.
            int currentValue = (int)(diff.TotalSeconds / this.expectedTimeSeconds * 100);

            // The value is clamped so a run longer than expected leaves the bar full instead of
            // going past its maximum.
            if (currentValue >= this.purgeForm.ProgressBarMax)
            {
                currentValue = this.purgeForm.ProgressBarMax;
            }
            this.purgeForm.ProgressBarValue = currentValue;
        }

        private void AAOEventQueueStatusEventMsg(object queueServerState)
        {
            Interop.SampleStatusServer.QServerState state =
               (Interop.SampleStatusServer.QServerState)queueServerState;
            Interop.SampleStatusServer.QSERVER_STATUS newState = state.State;

            // Every state is queued, not just the latest one, so the wait loops see each
            // transition in order.
            qServerStateQueue.Enqueue(newState);
        }

        private void AAOEventSampleChangeStatus(object sampleChangeStatus)
        {
            ChangeStatus chStatus =
                (ChangeStatus)sampleChangeStatus;
            // The latest status is also kept in sampleStatus. The ready wait in StartOneSample
            // reads it directly.
            sampleStatus = (SAMPLE_STATUS)chStatus.SampleStatus;
            sampleStatusQueue.Enqueue(sampleStatus);
        }

        public void TuneQueue()
        {
            IAAO_Acquire acq;
            acq = (IAAO_Acquire)this.aao;
            acq.SetQueueMode(aaoHandle, Interop.AAO.QSERVER_MODE.QS_TUNING);
        }

        public void NormalQueue()
        {
            IAAO_Acquire acq;
            acq = (IAAO_Acquire)this.aao;
            acq.SetQueueMode(aaoHandle, Interop.AAO.QSERVER_MODE.QS_NORMAL);
        }

        public int GetNumberOfWaitingSamples()
        {
            IAAO_Queue queue;
            queue = (IAAO_Queue)this.aao;
            int numberOfSamples = queue.GetNumberOfWaitingSamples(aaoHandle);
            return numberOfSamples;
        }

        public void GetQueueServerStatus()
        {
            IAAO_Acquire acq;
            acq = (IAAO_Acquire)this.aao;
            // This refreshes qServerStatus and qServerMode, which IsQueueReadyForPurging and
            // StartOneSample read.
            qServerStatus = acq.GetQueueStatus(aaoHandle, ref qServerMode);
        }

        public void GetQueueServerModeBeforePurge()
        {
            IAAO_Acquire acq;
            acq = (IAAO_Acquire)this.aao;
            // This stores the mode in the public qServerModeBeforePurge field so it can be read
            // later. It also updates qServerStatus.
            this.qServerStatus = acq.GetQueueStatus(aaoHandle, ref this.qServerModeBeforePurge);
        }

        public void StopQueue()
        {
            IAAO_Acquire acq;
            acq = (IAAO_Acquire)this.aao;
            acq.StopQueue(aaoHandle);
        }

        public void AbortAcquisition()
        {
            IAAO_Acquire acq;
            acq = (IAAO_Acquire)this.aao;
            acq.AbortSample(aaoHandle);
        }

        public void SetupQueueStatusTimer()
        {
            queueServerStatusTimer = new System.Windows.Forms.Timer();
            queueServerStatusTimer.Tick += new EventHandler(PollQueueServerStatus);
            queueServerStatusTimer.Interval = 1000;
            queueServerStatusTimer.Start();
        }

        public bool IsQueueReadyForPurging()
        {
            // Ready, waiting and running all count as idle only when no samples are waiting. Every
            // other state is busy.
            if (qServerStatus == Interop.AAO.QSERVER_STATUS.QS_READY || qServerStatus == Interop.AAO.QSERVER_STATUS.QS_WAITING ||
                qServerStatus == Interop.AAO.QSERVER_STATUS.QS_RUNNING)
            {
                int numberOfsamples = GetNumberOfWaitingSamples();
                if (numberOfsamples == 0)
                {
                    return true;
                }
            }
            return false;
        }

        private void PollQueueServerStatus(Object obj, EventArgs e)
        {
            // if we hit any exceptions spawned from AAO - shutdown the queue status timer at once.
            try
            {

                this.GetQueueServerStatus();
                if (this.IsQueueReadyForPurging())
                {
                    // Only the busy and initial "Please wait." texts are replaced by Ready. This
                    // keeps Complete, Aborted and Error visible after a purge.
                    if (this.purgeForm.StatusLabelText == Helper.PurgeStatus(PURGE_STATUS.QueueBusy) ||
                        this.purgeForm.StatusLabelText == "Please wait.")
                    {
                        this.purgeForm.StatusLabelText = Helper.PurgeStatus(PURGE_STATUS.Ready);
                    }
                }
                else
                {
                    // During "no acquisition server" and warm-up the label is left as it is, not
                    // shown as busy.
                    if (this.qServerStatus != Interop.AAO.QSERVER_STATUS.QS_NO_ACQSERVER && this.qServerStatus != Interop.AAO.QSERVER_STATUS.QS_WARMUP)
                    {
                        this.purgeForm.StatusLabelText = Helper.PurgeStatus(PURGE_STATUS.QueueBusy);
                    }
                }
            }
            catch
            {
                // After any exception polling stops for good. Nothing in this class restarts it,
                // except the purge code paths that call Start.
                this.queueServerStatusTimer.Stop();
            }
        
        }

        public string GetHardwareProfile()
        {
            string[] hwProfile = (String[])aao.GetHardwareProfile(aaoHandle);
            // An empty profile array is turned into a fixed text. PollHardwareProfile matches on
            // exactly this string.
            if (hwProfile.Length == 0)
            {
                return "Hardware Profile deactivated";
            }
            // For example, profiles {"A", "B"} give "A AND B".
            return String.Join(" AND ", hwProfile);
        }

        public void SetupHardwareProfileTimer()
        {
            hardwareProfileTimer = new System.Windows.Forms.Timer();
            hardwareProfileTimer.Tick += new EventHandler(PollHardwareProfile);
            hardwareProfileTimer.Interval = 1000;
            hardwareProfileTimer.Start();
        }

        private void PollHardwareProfile(Object obj, EventArgs e)
        {
            try
            {
                string hwProfile = GetHardwareProfile();
                // This must stay identical to the string returned by GetHardwareProfile, or the
                // form will never close.
                if (hwProfile == "Hardware Profile deactivated")
                {
                    // Logoff happens before the form closes, so the session is ended even if
                    // closing raises an error.
                    AAOBridge.StopAcquisitionSession();
                    this.purgeForm.Close();
                }
            }
            catch
            {
                // Any exception stops profile polling, so the automatic close cannot happen after
                // that.
                this.hardwareProfileTimer.Stop();
            }

        }
    }

}
