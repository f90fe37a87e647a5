/*
 * Supplies each DTM with its container view. GetEnvironment returns a new FdtTracer built from the
 * DTM id, the container passed in and the owning ProjectEnvironment. SetStatemachine keeps the
 * manipulator it receives in a field.
 */
using Jigfdt.Fdt100;
using FdtCore.Project;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;

namespace FdtCore.LogEvents
{
    public class DtmCallbackInterceptor : IDTMCallbackInterceptor
    {
        private readonly ProjectEnvironment environment;
        private          IDTMStatemachineManipulator stateMachineManipulator;

        public DtmCallbackInterceptor(ProjectEnvironment environment)
        {
            this.environment = environment;
        }

        public IFdtContainer GetEnvironment(string dtmId, IFdtContainer fdtContainer)
        {
            return new FdtTracer(dtmId, fdtContainer, environment);
        }

        public void SetStatemachine(IDTMStatemachineManipulator stateMachineManipulator)
        {
            this.stateMachineManipulator = stateMachineManipulator;
        }
    }
}
