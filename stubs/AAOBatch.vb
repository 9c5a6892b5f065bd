' Stand-in for the acquisition program's COM interop assembly Interop.AAOBatch: a batch of sets,
' each with its method and its samples. The interfaces carry ComImport so that C# can set their
' indexed properties.
Imports System.Collections.Generic
Imports System.Runtime.InteropServices

Namespace Interop.AAOBatch

    <ComImport, Guid("6B1F3C52-2E0A-4C8E-9A57-1D0B7E4A3F01")>
    Public Interface IAAO_BatchObj
        Property Owner As String
    End Interface

    <ComImport, Guid("6B1F3C52-2E0A-4C8E-9A57-1D0B7E4A3F02")>
    Public Interface IAAO_BatchSetObj
        Function AddSet(setName As String) As Integer
        Property SetLevelMethodName(setIndex As Integer) As String
        Property UseMultipleMethods(setIndex As Integer) As Integer
        Property UseTemplateMethod(setIndex As Integer) As Integer
        Property QuantMethod(setIndex As Integer) As String
    End Interface

    <ComImport, Guid("6B1F3C52-2E0A-4C8E-9A57-1D0B7E4A3F03")>
    Public Interface IAAO_BatchSampleObj
        Function AddSample(setIndex As Integer) As Integer
        Property SampleName(setIndex As Integer, sampleIndex As Integer) As String
        Property DatafileName(setIndex As Integer, sampleIndex As Integer) As String
        Property SampleGroup(setIndex As Integer, sampleIndex As Integer) As Integer
    End Interface

    Public Class BatchSet
        Public Name As String
        Public MethodName As String
        Public UseMultipleMethods As Integer
        Public UseTemplateMethod As Integer
        Public QuantMethod As String
        Public ReadOnly Samples As New List(Of BatchSample)
    End Class

    Public Class BatchSample
        Public SampleName As String
        Public DatafileName As String
        Public SampleGroup As Integer
    End Class

    Public Class AAOBatchObj
        Implements IAAO_BatchObj, IAAO_BatchSetObj, IAAO_BatchSampleObj

        Public ReadOnly Sets As New List(Of BatchSet)

        Public Property Owner As String Implements IAAO_BatchObj.Owner

        Public Function AddSet(setName As String) As Integer Implements IAAO_BatchSetObj.AddSet
            Sets.Add(New BatchSet With {.Name = setName})
            Return Sets.Count - 1
        End Function

        Public Function AddSample(setIndex As Integer) As Integer Implements IAAO_BatchSampleObj.AddSample
            Sets(setIndex).Samples.Add(New BatchSample())
            Return Sets(setIndex).Samples.Count - 1
        End Function

        Public Property SetLevelMethodName(setIndex As Integer) As String Implements IAAO_BatchSetObj.SetLevelMethodName
            Get
                Return Sets(setIndex).MethodName
            End Get
            Set(value As String)
                Sets(setIndex).MethodName = value
            End Set
        End Property

        Public Property UseMultipleMethods(setIndex As Integer) As Integer Implements IAAO_BatchSetObj.UseMultipleMethods
            Get
                Return Sets(setIndex).UseMultipleMethods
            End Get
            Set(value As Integer)
                Sets(setIndex).UseMultipleMethods = value
            End Set
        End Property

        Public Property UseTemplateMethod(setIndex As Integer) As Integer Implements IAAO_BatchSetObj.UseTemplateMethod
            Get
                Return Sets(setIndex).UseTemplateMethod
            End Get
            Set(value As Integer)
                Sets(setIndex).UseTemplateMethod = value
            End Set
        End Property

        Public Property QuantMethod(setIndex As Integer) As String Implements IAAO_BatchSetObj.QuantMethod
            Get
                Return Sets(setIndex).QuantMethod
            End Get
            Set(value As String)
                Sets(setIndex).QuantMethod = value
            End Set
        End Property

        Public Property SampleName(setIndex As Integer, sampleIndex As Integer) As String Implements IAAO_BatchSampleObj.SampleName
            Get
                Return Sets(setIndex).Samples(sampleIndex).SampleName
            End Get
            Set(value As String)
                Sets(setIndex).Samples(sampleIndex).SampleName = value
            End Set
        End Property

        Public Property DatafileName(setIndex As Integer, sampleIndex As Integer) As String Implements IAAO_BatchSampleObj.DatafileName
            Get
                Return Sets(setIndex).Samples(sampleIndex).DatafileName
            End Get
            Set(value As String)
                Sets(setIndex).Samples(sampleIndex).DatafileName = value
            End Set
        End Property

        Public Property SampleGroup(setIndex As Integer, sampleIndex As Integer) As Integer Implements IAAO_BatchSampleObj.SampleGroup
            Get
                Return Sets(setIndex).Samples(sampleIndex).SampleGroup
            End Get
            Set(value As Integer)
                Sets(setIndex).Samples(sampleIndex).SampleGroup = value
            End Set
        End Property

    End Class

End Namespace
