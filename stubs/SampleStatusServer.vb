' Stand-in for the acquisition program's COM interop assembly Interop.SampleStatusServer: the
' states that the events of the stand-in in AAO.vb hand to the bridge.
Namespace Interop.SampleStatusServer

    Public Enum QSERVER_STATUS
        QS_READY
        QS_WAITING
    End Enum

    Public Enum SAMPLE_STATUS
        SAMPLE_READY_TO_TUNE
        SAMPLE_ACQUIRING
        SAMPLE_COMPLETE
        SAMPLE_ABORTING
        SAMPLE_ABORTED
        SAMPLE_ERROR
    End Enum

    Public Class QServerState
        Public State As QSERVER_STATUS
    End Class

    Public Class ChangeStatus
        Public SampleStatus As SAMPLE_STATUS
    End Class

End Namespace
