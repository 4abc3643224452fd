// Stand-in for the host's MultistageDialogState: the states of a remote-system dialog and its operation.
namespace NationalInstruments.SystemDiagram.Design
{
    public enum MultistageDialogState
    {
        NotStarted,
        InProgress,
        Succeeded,
        Failed,
        Cancelled,
        WaitingForUserInput,
        ValidatingUserInput,
        ShowingOperationProgress,
        Set,
        Execute,
        Ready,
        DynamicStart,
        Normal,
        RunningOperation,
        BeforeLastProgressPage,
        LastProgressPage,
        Success,
        Error,
        Installing,
        Uninstalling,
        ChildViewVisible,
        CompletedWithErrors,
        CompletedWithoutErrors,
    }
}
