' Stand-in for the acquisition program's COM interop assembly Interop.AAO. The acquisition program
' and its instrument can't be had here. What a person changes at the instrument is read from the
' key=value file named by the environment variable AAO_INSTRUMENT (SecurityMode, Project,
' HardwareProfile: the active profile names, comma-separated, empty when none is active,
' QueueStatus, AcquisitionSeconds); the folder holding that file is the project root. The queue
' runs here, and every event is raised from a Windows Forms timer, as COM events arrive while the
' caller pumps messages. Each call that changes the state writes one line to standard output.
Imports System.Collections.Generic
Imports System.IO
Imports System.Linq
Imports System.Windows.Forms
Imports Interop.AAOBatch
Imports Interop.SampleStatusServer

Namespace Interop.AAO

    Public Enum QSERVER_STATUS
        QS_READY
        QS_WAITING
        QS_RUNNING
        QS_WARMUP
        QS_NO_ACQSERVER
    End Enum

    Public Enum QSERVER_MODE
        QS_NORMAL
        QS_TUNING
    End Enum

    Public Interface IAAO_Startup
        Function GetSecurityMode(computerName As String) As Integer
        Function Logon(userName As String, password As String, domain As String, computerName As String, arguments As String, ByRef loggedOnUser As String) As String
        Sub Logoff(handle As String)
        Function GetAnalystProject(handle As String, ByRef projectRoot As String) As String
        Sub SetAAOProject(handle As String, projectRoot As String, projectName As String)
        Function GetHardwareProfile(handle As String) As Object
    End Interface

    Public Interface IAAO_Batch
        Function CreateBatch(handle As String) As Object
        Sub SubmitBatch(handle As String, batch As AAOBatchObj)
        Sub ConfigureBatch(handle As String, batch As AAOBatchObj)
        Sub SaveBatch(handle As String, batchName As String, batch As AAOBatchObj)
    End Interface

    Public Interface IAAO_Acquire
        Sub SetQueueMode(handle As String, mode As QSERVER_MODE)
        Function GetQueueStatus(handle As String, ByRef mode As QSERVER_MODE) As QSERVER_STATUS
        Sub Ready(handle As String)
        Sub StartSample(handle As String)
        Sub StopQueue(handle As String)
        Sub AbortSample(handle As String)
    End Interface

    Public Interface IAAO_Queue
        Function GetNumberOfWaitingSamples(handle As String) As Integer
    End Interface

    Public Class AnalystAccessObjectClass
        Implements IAAO_Startup, IAAO_Batch, IAAO_Acquire, IAAO_Queue

        Public Event HardwareProfile(hardwareProfile As Object)
        Public Event ProjectChange(project As Object)
        Public Event QueueStatusEventMsg(queueServerState As Object)
        Public Event SampleChangeStatus(sampleChangeStatus As Object)

        Private ReadOnly instrumentPath As String = Environment.GetEnvironmentVariable("AAO_INSTRUMENT")
        Private settings As New Dictionary(Of String, String)
        Private ReadOnly timer As New Timer With {.Interval = 100}
        Private ReadOnly pendingEvents As New Queue(Of Action)
        ' The method file of each waiting sample, first to run first
        Private ReadOnly waitingSamples As New Queue(Of String)
        Private mode As QSERVER_MODE = QSERVER_MODE.QS_NORMAL
        Private running As Boolean
        Private stopped As Boolean
        Private sampleEnd As DateTime

        Public Sub New()
            AddHandler timer.Tick, AddressOf TimerTick
        End Sub

        Private Sub ReadInstrument()
            Dim values As New Dictionary(Of String, String)
            For Each line In File.ReadAllLines(instrumentPath).Where(Function(l) l.Contains("="))
                values(line.Substring(0, line.IndexOf("="c)).Trim()) = line.Substring(line.IndexOf("="c) + 1).Trim()
            Next
            settings = values
        End Sub

        Private Function Setting(key As String) As String
            Dim value As String = Nothing
            settings.TryGetValue(key, value)
            Return If(value, "")
        End Function

        Private Sub RaiseSampleStatus(status As SAMPLE_STATUS)
            pendingEvents.Enqueue(Sub() RaiseEvent SampleChangeStatus(New ChangeStatus With {.SampleStatus = status}))
        End Sub

        Private Sub TimerTick(sender As Object, e As EventArgs)
            Dim profile = Setting("HardwareProfile")
            Dim project = Setting("Project")
            Try
                ReadInstrument()
            Catch ex As IOException
                ' a file caught while it is written is read again on the next tick
            End Try
            If Setting("HardwareProfile") <> profile Then
                pendingEvents.Enqueue(Sub() RaiseEvent HardwareProfile(GetHardwareProfile("")))
            End If
            If Setting("Project") <> project Then
                Dim newProject = Setting("Project")
                pendingEvents.Enqueue(Sub() RaiseEvent ProjectChange(newProject))
            End If
            If running AndAlso DateTime.Now >= sampleEnd Then
                EndSample(SAMPLE_STATUS.SAMPLE_COMPLETE)
            End If
            While pendingEvents.Count > 0
                pendingEvents.Dequeue()()
            End While
        End Sub

        Public Function GetSecurityMode(computerName As String) As Integer Implements IAAO_Startup.GetSecurityMode
            ReadInstrument()
            Return Integer.Parse(Setting("SecurityMode"))
        End Function

        Public Function Logon(userName As String, password As String, domain As String, computerName As String, arguments As String, ByRef loggedOnUser As String) As String Implements IAAO_Startup.Logon
            ReadInstrument()
            Console.WriteLine("logon: user '{0}', arguments '{1}'", userName, arguments)
            timer.Start()
            pendingEvents.Enqueue(Sub() RaiseEvent HardwareProfile(GetHardwareProfile("")))
            Return ""
        End Function

        Public Sub Logoff(handle As String) Implements IAAO_Startup.Logoff
            timer.Stop()
            Console.WriteLine("logoff")
        End Sub

        Public Function GetAnalystProject(handle As String, ByRef projectRoot As String) As String Implements IAAO_Startup.GetAnalystProject
            projectRoot = Path.GetDirectoryName(Path.GetFullPath(instrumentPath))
            Return Setting("Project")
        End Function

        Public Sub SetAAOProject(handle As String, projectRoot As String, projectName As String) Implements IAAO_Startup.SetAAOProject
            Console.WriteLine("project: {0} in {1}", projectName, projectRoot)
        End Sub

        Public Function GetHardwareProfile(handle As String) As Object Implements IAAO_Startup.GetHardwareProfile
            Return Setting("HardwareProfile").Split({","c}, StringSplitOptions.RemoveEmptyEntries).Select(Function(p) p.Trim()).ToArray()
        End Function

        Public Function CreateBatch(handle As String) As Object Implements IAAO_Batch.CreateBatch
            Return New AAOBatchObj()
        End Function

        Public Sub SubmitBatch(handle As String, batch As AAOBatchObj) Implements IAAO_Batch.SubmitBatch
            For Each batchSet In batch.Sets
                For Each sample In batchSet.Samples
                    waitingSamples.Enqueue(batchSet.MethodName)
                    Console.WriteLine("submitted: set '{0}', method '{1}', sample '{2}', data file '{3}'", batchSet.Name, batchSet.MethodName, sample.SampleName, sample.DatafileName)
                Next
            Next
        End Sub

        ' The stand-in has no batch editor and no batch store.
        Public Sub ConfigureBatch(handle As String, batch As AAOBatchObj) Implements IAAO_Batch.ConfigureBatch
            Throw New NotSupportedException("The stand-in has no batch editor.")
        End Sub

        Public Sub SaveBatch(handle As String, batchName As String, batch As AAOBatchObj) Implements IAAO_Batch.SaveBatch
            Throw New NotSupportedException("The stand-in has no batch store.")
        End Sub

        Public Sub SetQueueMode(handle As String, mode As QSERVER_MODE) Implements IAAO_Acquire.SetQueueMode
            Me.mode = mode
            Console.WriteLine("queue mode: {0}", mode)
        End Sub

        Public Function GetQueueStatus(handle As String, ByRef mode As QSERVER_MODE) As QSERVER_STATUS Implements IAAO_Acquire.GetQueueStatus
            mode = Me.mode
            If running Then
                Return QSERVER_STATUS.QS_RUNNING
            End If
            Return CType([Enum].Parse(GetType(QSERVER_STATUS), Setting("QueueStatus")), QSERVER_STATUS)
        End Function

        Public Sub Ready(handle As String) Implements IAAO_Acquire.Ready
            stopped = False
            ' with no acquisition server nothing answers
            If Setting("QueueStatus") = "QS_NO_ACQSERVER" Then
                Return
            End If
            Dim state = If(waitingSamples.Count > 0, SampleStatusServer.QSERVER_STATUS.QS_READY, SampleStatusServer.QSERVER_STATUS.QS_WAITING)
            Console.WriteLine("ready: {0}", state)
            pendingEvents.Enqueue(Sub() RaiseEvent QueueStatusEventMsg(New QServerState With {.State = state}))
            If mode = QSERVER_MODE.QS_TUNING Then
                RaiseSampleStatus(SAMPLE_STATUS.SAMPLE_READY_TO_TUNE)
            End If
        End Sub

        Public Sub StartSample(handle As String) Implements IAAO_Acquire.StartSample
            stopped = False
            StartNextSample()
        End Sub

        Private Sub StartNextSample()
            If running OrElse waitingSamples.Count = 0 Then
                Return
            End If
            Dim method = waitingSamples.Dequeue()
            Console.WriteLine("start: {0}", method)
            If Not File.Exists(method.Replace("\"c, Path.DirectorySeparatorChar)) Then
                RaiseSampleStatus(SAMPLE_STATUS.SAMPLE_ERROR)
                Return
            End If
            running = True
            sampleEnd = DateTime.Now.AddSeconds(Double.Parse(Setting("AcquisitionSeconds")))
            RaiseSampleStatus(SAMPLE_STATUS.SAMPLE_ACQUIRING)
        End Sub

        Private Sub EndSample(status As SAMPLE_STATUS)
            running = False
            RaiseSampleStatus(status)
            ' a stopped queue starts no further sample
            If Not stopped Then
                StartNextSample()
            End If
        End Sub

        Public Sub StopQueue(handle As String) Implements IAAO_Acquire.StopQueue
            stopped = True
            Console.WriteLine("stop")
        End Sub

        Public Sub AbortSample(handle As String) Implements IAAO_Acquire.AbortSample
            If running Then
                Console.WriteLine("abort")
                RaiseSampleStatus(SAMPLE_STATUS.SAMPLE_ABORTING)
                EndSample(SAMPLE_STATUS.SAMPLE_ABORTED)
            End If
        End Sub

        Public Function GetNumberOfWaitingSamples(handle As String) As Integer Implements IAAO_Queue.GetNumberOfWaitingSamples
            Return waitingSamples.Count
        End Function

    End Class

End Namespace
