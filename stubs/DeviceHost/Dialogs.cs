// Stand-in for the Android platform's dialogs: the action sheets and alerts that pages ask for through
// MessagingCenter (Page.ActionSheetSignalName, Page.AlertSignalName) wait here until the user chooses.
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DeviceHost
{
    public static class Dialogs
    {
        /// <summary>
        /// A dialog on screen: its heading and its choices, and what answers it.
        /// </summary>
        public sealed class Dialog
        {
            public string Heading;
            public List<string> Choices = new List<string>();
            public ActionSheetArguments ActionSheet;
            public AlertArguments Alert;

            public void Answer(int index)
            {
                if (ActionSheet != null)
                    ActionSheet.SetResult(index < 0 ? ActionSheet.Cancel : Choices[index]);
                else
                    Alert.SetResult(index >= 0 && Alert.Accept != null && index == 0);
            }
        }

        static readonly object Sync = new object();
        static readonly List<Dialog> Open = new List<Dialog>();
        static readonly object Subscriber = new object();
        static bool _listening;

        public static void Listen()
        {
            lock (Sync)
            {
                if (_listening)
                    return;
                _listening = true;
            }
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, args) =>
            {
                var dialog = new Dialog { ActionSheet = args, Heading = "action sheet: " + args.Title };
                dialog.Choices.AddRange(args.Buttons ?? Enumerable.Empty<string>());
                if (args.Destruction != null)
                    dialog.Choices.Add(args.Destruction);
                if (args.Cancel != null)
                    dialog.Choices.Add(args.Cancel);
                Add(dialog);
            });
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) =>
            {
                var dialog = new Dialog { Alert = args, Heading = "alert: " + args.Title + (string.IsNullOrEmpty(args.Message) ? "" : " - " + args.Message) };
                if (args.Accept != null)
                    dialog.Choices.Add(args.Accept);
                if (args.Cancel != null)
                    dialog.Choices.Add(args.Cancel);
                Add(dialog);
            });
        }

        static void Add(Dialog dialog)
        {
            lock (Sync)
                Open.Add(dialog);
        }

        /// <summary>
        /// The dialog in front, or null.
        /// </summary>
        public static Dialog Current
        {
            get
            {
                lock (Sync)
                    return Open.FirstOrDefault();
            }
        }

        /// <summary>
        /// Answers the dialog in front with choice <paramref name="index"/> (0-based), or dismisses it when index
        /// is -1; false when no dialog is open or the index is out of range.
        /// </summary>
        public static bool Answer(int index)
        {
            Dialog dialog;
            lock (Sync)
            {
                dialog = Open.FirstOrDefault();
                if (dialog == null || index >= dialog.Choices.Count)
                    return false;
                Open.RemoveAt(0);
            }
            dialog.Answer(index);
            return true;
        }
    }
}
