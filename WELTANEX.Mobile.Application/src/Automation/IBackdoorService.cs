using System;

namespace WELTANEX.Mobile.Application.Automation
{
    // A simple service so that deep links and other automated processes can interact with the CALVINO
    // This service is for external usage, and as such does not require user input
    // If the user is not already logged in, this service is not of use
    public interface IBackdoorService
    {
        // returns to the app to its state on startup
        // i.e. navigates to the home, clears stacks etc.
        void ResetApp();

        /// <summary>
        /// submits an action for handling. Invoked by Deep Link or other entity. The action string is always
        /// a valid URL.
        /// </summary>
        /// <remarks>The action string is a URL, and as such can include optional query parameters or other URL
        /// variables. Refer to the implementing classes or plugins for details on supported actions and handling.</remarks>
        /// <param name="action">A string that specifies the action to perform. The action string is parsed and executed by the backend service. To be valid must be a Uri.</param>
        /// <returns>A string containing the result of the invoked action. The format and content of the returned string depend on the
        /// specific action performed.</returns>
        string Invoke(string action);
    }
}
