/*
 * Base for all checks: an instance links a properties set (PropertiesId) to a target computer
 * (ComputerId), and Run resolves that set through PropertiesRoot.ServiceInstance before doing
 * anything. If the set is missing or disabled nothing runs; otherwise the subclass's CustomRun is
 * tried up to FailAfter times, stopping at the first attempt without an error. The last result is
 * then handed to CheckResultHelper.Publish on another thread, together with its own copy of the
 * action events. TestWithTestProperties runs the same loop once with caller-supplied properties,
 * an empty computer id and no publishing.
 */
using System;
using System.Globalization;
using landetro.NSM.Interfaces;
using landetro.NSM.Properties;

namespace landetro.NSM.Checks
{
    public abstract class Check : ISyncronizable, IIdentifiable
    {
        /// <summary>
        /// Excluded from binary serialization, so a deserialized check has no lock object until
        /// SyncRoot creates one.
        /// </summary>
        [NonSerialized]
        private object syncRoot;
        private Guid id;
        private Guid propertiesId;
        private Guid computerId;

        protected Check(Guid propertiesId, Guid computerId)
        {
            // Every new check gets a fresh Id; only the two links come from the caller.
            Id = Guid.NewGuid();
            PropertiesId = propertiesId;
            ComputerId = computerId;
        }

        public Guid Id
        {
            get { return id; }
            protected set { id = value; }
        }

        public Guid PropertiesId
        {
            get { return propertiesId; }
            protected set { propertiesId = value; }
        }

        public Guid ComputerId
        {
            get { return computerId; }
            protected set { computerId = value; }
        }

        public virtual object SyncRoot
        {
            get { return syncRoot ?? (syncRoot = new object()); }
        }

        /// <summary>
        /// Implementations write their outcome into result; any exception they throw is caught by
        /// Run and marks the attempt as failed, which triggers another attempt.
        /// </summary>
        protected abstract void CustomRun(ICheckRunArguments args, CheckResult result);

        /// <summary>
        /// Returns null after logging a warning that names the calling method, so callers must stop
        /// on null.
        /// </summary>
        private static AllProperties FindAllProperty(Guid propertiesId, string from)
        {
            AllProperties allProperties = PropertiesRoot.ServiceInstance.Find(propertiesId);
            if (allProperties != null) return allProperties;

            string message = string.Format(Ex.Translate("Check properties not found: {0} in {1} from {2}"), propertiesId, typeof(Check), from);
            NSMLog.LogWarning(message);
            return null;
        }

        public void Run()
        {
            NSMLog.LogInfo("Running check: {0}", GetType().ToString());
            AllProperties allProperties = FindAllProperty(PropertiesId, "Run");
            if (allProperties == null) return;
            if (!allProperties.GeneralPropeties.Enable) return;

            // Clamped so at least one attempt always happens: FailAfter 0 or -2 gives 1 attempt,
            // FailAfter 3 gives up to 3.
            int failAfter = Math.Max(1, allProperties.GeneralPropeties.FailAfter);
            Run(failAfter, allProperties, ComputerId, false);
        }

        public void TestWithTestProperties(AllProperties allProperties)
        {
            // One attempt, Guid.Empty as computer, no action events and nothing published.
            Run(1, allProperties, Guid.Empty, true);
        }

        private void Run(int failAfter, AllProperties allProperties, Guid computerId, bool isTest = false)
        {
            ActionEvents actionEvents = null;
            if (!isTest)
            {
                // Events found through PropertiesRoot win over the properties' own; the
                // serialize/deserialize round trip gives the later asynchronous publish its own
                // instance instead of the shared one.
                ActionEvents source = PropertiesRoot.GetActionEvents(allProperties) ?? allProperties.ActionEvents;
                actionEvents = Ex.BinDeserialize<ActionEvents>(Ex.BinSerialize(source));
            }

            // The result gets a detached clone, while CustomRun receives the original properties
            // through args.
            AllProperties detachedProperties = allProperties.GetDetachedClone();
            CheckResult result = null;
            // Attempts run until one succeeds or FailAfter is reached; only the result of the
            // last attempt survives the loop and is reported.
            for (int runNr = 1; runNr <= failAfter; runNr++)
            {
                NSMLog.LogInfo("(2) Running check: {0}, run nr {1}", GetType().ToString(), runNr);
                // A fresh result per attempt, so messages from a failed attempt never reach the
                // next one.
                result = new CheckResult(detachedProperties, computerId, runNr, isTest);
                result.AddMessage(Ex.Translate("Run nr: ") + result.RunNr.ToString(CultureInfo.InvariantCulture));
                CheckRunArguments args = new CheckRunArguments { ComputerId = computerId, AllProperties = allProperties };
                try
                {
                    CustomRun(args, result);
                }
                catch (Exception ex)
                {
                    NSMLog.LogException(ex);
                    // The exception message becomes both the error and the end message, and
                    // ErrorOcurred makes the loop retry.
                    result.SetErrorOcurred(ex.Message);
                    result.SetEndMessage(false, ex.Message);
                }
                if (!result.ErrorOcurred) break;
            }

            // result cannot be null here, because failAfter is always at least 1.
            result.RaiseMessage(string.Format(Ex.Translate("Error occurred: {0}"), result.ErrorOcurred));
            if (!isTest)
            {
                Action<object[]> publish = CheckResultHelper.Publish;
                // BeginInvoke starts Publish without waiting, so Run returns before publishing
                // finishes.
                publish.BeginInvoke(new object[] { result, actionEvents, false }, null, null);
            }
        }
    }

    /// <summary>
    /// Generic form that ties a check to its properties type; it adds no members.
    /// </summary>
    public abstract class Check<T> : Check where T : AllProperties
    {
        protected Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
        }
    }
}
