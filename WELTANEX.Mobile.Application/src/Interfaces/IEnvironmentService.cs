/*
 * Declares environments, each with a key, a display name and a SwitchTo action, plus a service
 * that lists them and reports whether a selection is needed.
 */
using System.Collections.Generic;

namespace WELTANEX.Mobile.Application.Interfaces
{
    public interface IEnvironment
    {
        string Key { get; }
        string HumanFriendlyName { get; }
        void SwitchTo();
    }

    public interface IEnvironmentService
    {
        IEnumerable<IEnvironment> GetEnvironments();
        bool EnvironmentSelectionNeeded();
    }
}
