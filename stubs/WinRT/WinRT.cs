// Stand-in for the Windows Runtime APIs that BelraRix calls (not reachable from net48 here): the
// toast notification listener and the media session of what is playing. Their content comes
// from files a run or a test sets: WINRT_NOTIFICATIONS names a file with one toast a line,
// "AppUserModelId|DisplayName|Id", created when the file was last written; WINRT_MEDIA names a
// file whose first line is the playing title and second line its artist (no file: nothing plays).
// The listener's RequestAccessAsync always answers Allowed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Windows.Foundation.Metadata
{
    public static class ApiInformation
    {
        /// <summary>
        /// This stub finds only types declared in its own assembly, so a name gives true just when
        /// this file defines it; Windows instead checks the installed Windows Runtime metadata,
        /// where the whole platform's types are present.
        /// </summary>
        public static bool IsTypePresent(string typeName)
        {
            return typeof(ApiInformation).Assembly.GetType(typeName) != null;
        }
    }
}

namespace Windows.ApplicationModel
{
    public class AppDisplayInfo
    {
        public string DisplayName { get; internal set; }
    }

    public class AppInfo
    {
        public AppDisplayInfo DisplayInfo { get; internal set; }
        public string AppUserModelId { get; internal set; }
        public string Id { get; internal set; }
    }
}

namespace Windows.UI.Notifications
{
    using Windows.ApplicationModel;

    [Flags]
    public enum NotificationKinds { Unknown = 0, Toast = 1 }

    public class UserNotification
    {
        public AppInfo AppInfo { get; internal set; }
        public DateTimeOffset CreationTime { get; internal set; }
    }
}

namespace Windows.UI.Notifications.Management
{
    using Windows.ApplicationModel;

    public enum UserNotificationListenerAccessStatus { Unspecified, Allowed, Denied }

    public class UserNotificationListener
    {
        public static UserNotificationListener Current { get; } = new UserNotificationListener();

        public Task<UserNotificationListenerAccessStatus> RequestAccessAsync()
        {
            return Task.FromResult(UserNotificationListenerAccessStatus.Allowed);
        }

        public Task<IReadOnlyList<UserNotification>> GetNotificationsAsync(NotificationKinds kinds)
        {
            var list = new List<UserNotification>();
            string file = Environment.GetEnvironmentVariable("WINRT_NOTIFICATIONS");
            if ((kinds & NotificationKinds.Toast) != 0 && !string.IsNullOrEmpty(file) && File.Exists(file))
            {
                DateTimeOffset created = File.GetLastWriteTime(file);
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] f = line.Split('|');
                    if (f.Length == 3)
                        list.Add(new UserNotification
                        {
                            AppInfo = new AppInfo { AppUserModelId = f[0], DisplayInfo = new AppDisplayInfo { DisplayName = f[1] }, Id = f[2] },
                            CreationTime = created,
                        });
                }
            }
            return Task.FromResult<IReadOnlyList<UserNotification>>(list);
        }
    }
}

namespace Windows.Media.Control
{
    public class GlobalSystemMediaTransportControlsSessionMediaProperties
    {
        public string Title { get; internal set; }
        public string Artist { get; internal set; }
    }

    public class GlobalSystemMediaTransportControlsSession
    {
        internal GlobalSystemMediaTransportControlsSessionMediaProperties properties;

        public Task<GlobalSystemMediaTransportControlsSessionMediaProperties> TryGetMediaPropertiesAsync()
        {
            return Task.FromResult(properties);
        }
    }

    public class GlobalSystemMediaTransportControlsSessionManager
    {
        public static Task<GlobalSystemMediaTransportControlsSessionManager> RequestAsync()
        {
            return Task.FromResult(new GlobalSystemMediaTransportControlsSessionManager());
        }

        public GlobalSystemMediaTransportControlsSession GetCurrentSession()
        {
            string file = Environment.GetEnvironmentVariable("WINRT_MEDIA");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return null;
            string[] lines = File.ReadAllLines(file);
            return new GlobalSystemMediaTransportControlsSession
            {
                properties = new GlobalSystemMediaTransportControlsSessionMediaProperties
                {
                    Title = lines.Length > 0 ? lines[0] : "",
                    Artist = lines.Length > 1 ? lines[1] : "",
                }
            };
        }
    }
}
