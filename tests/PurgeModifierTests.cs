/*
 * Runs the whole program end to end. Each test writes an instrument file into its own temp folder,
 * points AAO_INSTRUMENT at it and starts Main on an STA thread. A timer then works the window once
 * it opens. The tests check the form's labels and the captured console text: logon, project,
 * submitted, queue mode, abort and logoff lines. Rewriting the instrument file during a run
 * changes the profile, project, queue status or run time the program sees on its next poll.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using Timer = System.Windows.Forms.Timer;
using System.Windows.Forms;
using Xunit;

namespace PurgeModifier.Tests
{
    /// <summary>
    /// Runs the program from its Main against the stand-in acquisition program, with an instrument
    /// file each test writes, and works the window as a user does.
    /// </summary>
    public class PurgeModifierTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own GUID folder for its
        /// projects and instrument file.
        /// </summary>
        private readonly string instrumentFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public PurgeModifierTests()
        {
            this.WriteInstrument();
        }

        private string MethodFile(string project)
        {
            // Example: for Project1 this gives <temp>\<guid>\Project1\Acquisition
            // Methods\Purge.dam, the path the submitted line is checked against.
            return Path.Combine(this.instrumentFolder, project, "Acquisition Methods", Helper.purgeMethodName);
        }

        private void WriteInstrument(string profile = "Purge Profile", string project = "Project1", string queueStatus = "QS_WAITING", int seconds = 2, int securityMode = 2)
        {
            // An empty Purge.dam is enough for the method to exist in the chosen project. The
            // error test deletes it to make the purge fail.
            Directory.CreateDirectory(Path.GetDirectoryName(this.MethodFile(project)));
            File.WriteAllText(this.MethodFile(project), "");
            string instrumentFile = Path.Combine(this.instrumentFolder, "instrument.txt");
            File.WriteAllText(instrumentFile, "SecurityMode=" + securityMode + "\nProject=" + project + "\nHardwareProfile=" + profile +
                "\nQueueStatus=" + queueStatus + "\nAcquisitionSeconds=" + seconds + "\n");
            // The variable is process-wide, so every later session start reads this file until a
            // test points it elsewhere.
            Environment.SetEnvironmentVariable("AAO_INSTRUMENT", instrumentFile);
        }

        private static StringWriter CaptureOutput()
        {
            StringWriter output = new StringWriter();
            // SetOut redirects all console writes in the process, so each capture holds everything
            // written until the next capture replaces it.
            Console.SetOut(output);
            return output;
        }

        private static void PumpUntil(Func<bool> condition, double seconds = 15)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // Returns when the condition holds or when the time runs out, without failing.
            // PumpUntil(() => false, s) is a pumped wait of s seconds.
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(20);
                // DoEvents lets the program's timers and events run on this thread while a script
                // blocks inside a timer tick.
                Application.DoEvents();
            }
        }

        private static Button PurgeButton(PurgeForm form)
        {
            return (Button)form.Controls["purgeButton"];
        }

        /// <summary>
        /// Runs the action on a thread of its own, as in a process of its own: the timers that a
        /// run leaves behind never tick in the next one.
        /// </summary>
        private static void OnThreadOfItsOwn(Action action)
        {
            // Captured by the lambda so that an exception on the worker thread can be rethrown on
            // the test thread after Join.
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                // pumping once gives the thread its message queue before any timer starts
                Application.DoEvents();
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            // Main's STAThread attribute applies only to a process's entry thread, so this thread
            // must be set to STA itself before WinForms runs on it.
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread cannot keep the test process alive if Join times out on a hung
            // program.
            thread.IsBackground = true;
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromMinutes(1)), "the program hung");
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        /// <summary>
        /// Starts Main, runs the script once the window is open, closes the window and returns what
        /// the stand-in wrote.
        /// </summary>
        private static string RunProgram(Action<PurgeForm> script)
        {
            StringWriter output = CaptureOutput();
            OnThreadOfItsOwn(() =>
            {
                Exception failure = null;
                // Created before Main runs, so its ticks come from the message loop that
                // Application.Run starts.
                Timer scriptTimer = new Timer { Interval = 100 };
                scriptTimer.Tick += (sender, e) =>
                {
                    PurgeForm form = Application.OpenForms.OfType<PurgeForm>().FirstOrDefault();
                    if (form == null)
                    {
                        return;
                    }
                    // Stopped before the script runs, because the script pumps messages itself and
                    // a running timer would enter it again.
                    scriptTimer.Stop();
                    try
                    {
                        script(form);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                    // When the program has closed the window itself, as on a deactivated profile,
                    // the form is already disposed and Close is skipped.
                    if (!form.IsDisposed)
                    {
                        form.Close();
                    }
                };
                scriptTimer.Start();
                // Runs Main synchronously on this thread. The call returns only after the window
                // closes and the session has stopped.
                typeof(PurgeForm).Assembly.EntryPoint.Invoke(null, null);
                if (failure != null)
                {
                    ExceptionDispatchInfo.Capture(failure).Throw();
                }
            });
            return output.ToString();
        }

        [Fact]
        public void StartShowsPleaseWaitThenReadyAndClosingLogsOff()
        {
            string firstStatus = null;
            string output = RunProgram(form =>
            {
                // Read on the first tick after the window opens and before any pumping, so it
                // still holds the designer text.
                firstStatus = form.StatusLabelText;
                PumpUntil(() => form.StatusLabelText != "Please wait.");
                Assert.Equal("Ready", form.StatusLabelText);
            });

            Assert.Equal("Please wait.", firstStatus);
            Assert.Contains("logon: user '', arguments 'PurgeModifier /MixedModeLoggedOn'", output);
            Assert.Contains("project: Project1 in " + this.instrumentFolder, output);
            // Trim drops the trailing newline, so logoff must be the last line written.
            Assert.EndsWith("logoff", output.Trim());
        }

        [Fact]
        public void StartGivesNullWithoutProfileAndThrowsWithoutInstrument()
        {
            OnThreadOfItsOwn(() =>
            {
                this.WriteInstrument(profile: "", securityMode: 1);
                StringWriter output = CaptureOutput();
                Assert.Null(AAOBridge.StartAcquisitionSession());
                Assert.Contains("logon: user '', arguments ''", output.ToString());
                Assert.EndsWith("logoff", output.ToString().Trim());
                // the logged-off bridge is not handed out again
                Assert.Null(AAOBridge.StartAcquisitionSession());

                // With a missing instrument file the connect fails. The exception carries
                // FailedToConnectToAnalyst and wraps the FileNotFoundException.
                Environment.SetEnvironmentVariable("AAO_INSTRUMENT", Path.Combine(this.instrumentFolder, "missing.txt"));
                Exception ex = Assert.Throws<Exception>(() => AAOBridge.StartAcquisitionSession());
                Assert.Equal("FailedToConnectToAnalyst", ex.Message);
                Assert.IsType<FileNotFoundException>(ex.InnerException);

                // nor is the half-built one: the next start logs on
                this.WriteInstrument();
                output = CaptureOutput();
                Assert.NotNull(AAOBridge.StartAcquisitionSession());
                Assert.StartsWith("logon", output.ToString());
                AAOBridge.StopAcquisitionSession();
            });
        }

        [Fact]
        public void QueueStatusIsLeftDuringWarmupThenReadyThenBusyWhileSamplesWait()
        {
            this.WriteInstrument(queueStatus: "QS_WARMUP");
            RunProgram(form =>
            {
                // A pumped wait of 1.5 seconds lets the queue status timer tick during warmup; the
                // label must keep its designer text.
                PumpUntil(() => false, 1.5);
                Assert.Equal("Please wait.", form.StatusLabelText);

                this.WriteInstrument();
                PumpUntil(() => form.StatusLabelText == "Ready");
                // Returns the bridge that Main already started, so this batch goes into the queue
                // the window is watching.
                AAOBridge aaoBridge = AAOBridge.StartAcquisitionSession();
                aaoBridge.CreateBatch();
                aaoBridge.AddSet("Other");
                aaoBridge.AddSample();
                aaoBridge.SubmitBatch();
                PumpUntil(() => form.StatusLabelText != "Ready");
                Assert.Equal("Queue busy", form.StatusLabelText);
            });
        }

        [Fact]
        public void PurgeRunsToCompleteAndRestoresTheQueueMode()
        {
            string output = RunProgram(form =>
            {
                PumpUntil(() => form.StatusLabelText == "Ready");
                // PerformClick returns only after the purge ends, because StartOneSample pumps
                // messages inside the click, so the asserts see the final state.
                PurgeButton(form).PerformClick();

                Assert.Equal("Complete", form.StatusLabelText);
                Assert.Equal(form.ProgressBarMax, form.ProgressBarValue);
                Assert.NotEqual("00:00:00", form.ElapsedTimeLabelText);
                Assert.Equal("Purge", form.PurgeButtonText);
                // Complete stays shown once polling resumes
                PumpUntil(() => false, 1.5);
                Assert.Equal("Complete", form.StatusLabelText);
            });

            Assert.Contains("submitted: set 'Purge', method '" + this.instrumentFolder + @"\Project1\Acquisition Methods\Purge.dam', sample 'Purge', data file 'Purge'", output);
            Assert.Contains("queue mode: QS_TUNING", output);
            // Cutting the text at the last logoff shows that restoring normal mode is the last
            // line written before the program logs off.
            Assert.EndsWith("queue mode: QS_NORMAL", output.Substring(0, output.LastIndexOf("logoff")).Trim());
        }

        [Fact]
        public void AbortStopsTheRunningPurge()
        {
            this.WriteInstrument(seconds: 30);
            string output = RunProgram(form =>
            {
                PumpUntil(() => form.StatusLabelText == "Ready");
                // The first click does not return until the sample ends, so the abort click must
                // come from a timer that ticks inside StartOneSample's pumping.
                Timer abortTimer = new Timer { Interval = 100 };
                abortTimer.Tick += (sender, e) =>
                {
                    if (form.StatusLabelText == "Purging")
                    {
                        abortTimer.Stop();
                        // The button reads Abort while the sample runs, so this click calls
                        // AbortAcquisition and returns.
                        PurgeButton(form).PerformClick();
                    }
                };
                abortTimer.Start();
                PurgeButton(form).PerformClick();
                abortTimer.Dispose();

                Assert.Equal("Aborted", form.StatusLabelText);
                Assert.Equal("Purge", form.PurgeButtonText);
            });

            Assert.Contains("abort", output);
        }

        [Fact]
        public void PurgeWithoutMethodFileOrReadyQueueEndsInErrorWithMessage()
        {
            File.Delete(this.MethodFile("Project1"));
            bool messageShown = false;
            RunProgram(form =>
            {
                PumpUntil(() => form.StatusLabelText == "Ready");
                // The error message box is modal. This timer ticks in the box's own message loop,
                // records that the box appeared and closes it.
                Timer closeTimer = new Timer { Interval = 100 };
                closeTimer.Tick += (sender, e) =>
                {
                    Form messageBox = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is PurgeForm));
                    if (messageBox != null)
                    {
                        messageShown = true;
                        messageBox.Close();
                    }
                };
                closeTimer.Start();
                PurgeButton(form).PerformClick();

                Assert.Equal("Error", form.StatusLabelText);
                Assert.Equal("Purge", form.PurgeButtonText);
                Assert.True(form.PurgeButtonEnabled);
                Assert.True(messageShown);

                // with no acquisition server the queue never reports ready
                this.WriteInstrument(queueStatus: "QS_NO_ACQSERVER");
                // The pause lets the queue poll pick up the new status before the second click.
                PumpUntil(() => false, 0.5);
                messageShown = false;
                PurgeButton(form).PerformClick();
                closeTimer.Dispose();

                Assert.Equal("Error", form.StatusLabelText);
                Assert.True(form.PurgeButtonEnabled);
            });

            // The flag was reset before the second click, so this proves a second message
            // appeared.
            Assert.True(messageShown);
        }

        [Fact]
        public void DeactivatedHardwareProfileLogsOffAndClosesTheWindow()
        {
            bool closed = false;
            string output = RunProgram(form =>
            {
                // Clearing the profile alone makes the hardware profile poll close the window and
                // log off.
                this.WriteInstrument(profile: "");
                PumpUntil(() => form.IsDisposed);
                closed = form.IsDisposed;
            });

            Assert.True(closed);
            Assert.EndsWith("logoff", output.Trim());
        }

        [Fact]
        public void ProjectChangeMovesTheNextPurgeToTheNewProject()
        {
            string output = RunProgram(form =>
            {
                PumpUntil(() => form.StatusLabelText == "Ready");
                this.WriteInstrument(project: "Project2", seconds: 1);
                // Used only to watch CurrentProject until the program has picked up Project2.
                AAOBridge aaoBridge = AAOBridge.StartAcquisitionSession();
                PumpUntil(() => aaoBridge.CurrentProject == "Project2");
                PurgeButton(form).PerformClick();
                Assert.Equal("Complete", form.StatusLabelText);
            });

            Assert.Contains("project: Project2 in " + this.instrumentFolder, output);
            Assert.Contains("method '" + this.instrumentFolder + @"\Project2\Acquisition Methods\Purge.dam'", output);
        }
    }
}
