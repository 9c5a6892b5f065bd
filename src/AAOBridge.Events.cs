namespace PurgeModifier
{
    public partial class AAOBridge
    {
        /// <summary>
        /// SubscribeEventHandlers
        /// Attaches the handlers of the single instance to the AAO events. The events hand their
        /// data over as one object each.
        /// </summary>
        private static void SubscribeEventHandlers()
        {
            analystCOMObject.HardwareProfile += singleInstanceOfAAOBridge.AAOEventHardwareProfile;
            analystCOMObject.ProjectChange += singleInstanceOfAAOBridge.AAOEventProjectChange;
            analystCOMObject.QueueStatusEventMsg += singleInstanceOfAAOBridge.AAOEventQueueStatusEventMsg;
            analystCOMObject.SampleChangeStatus += singleInstanceOfAAOBridge.AAOEventSampleChangeStatus;
        }
    }
}
