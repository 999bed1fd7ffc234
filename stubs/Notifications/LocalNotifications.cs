// Stand-in for the local notifications device plug-in (Assets.Dependencies.Notifications): keeps
// the scheduled notifications until they are cancelled; shows nothing.
using System.Collections.Generic;

namespace Assets.Dependencies.Notifications
{
    public static class LocalNotifications
    {
        public class Notification
        {
            public int Id;
            public bool Sound;
            public string Title;
            public string Message;
            public int DelaySeconds;
            public int TypeId;
            public int ServerId;
        }

        /// <summary>
        /// Scheduled notifications by id.
        /// </summary>
        public static readonly Dictionary<int, Notification> Scheduled = new Dictionary<int, Notification>();

        public static void Init()
        {
        }

        public static void Schedule(int id, bool sound, string title, string message, int delaySeconds, int typeId, int serverId)
        {
            lock (Scheduled)
            {
                Scheduled[id] = new Notification
                {
                    Id = id,
                    Sound = sound,
                    Title = title,
                    Message = message,
                    DelaySeconds = delaySeconds,
                    TypeId = typeId,
                    ServerId = serverId
                };
            }
        }

        public static void Cancel(int id)
        {
            lock (Scheduled)
            {
                Scheduled.Remove(id);
            }
        }
    }
}
