namespace BelraRix
{
    /// <summary>
    /// The notification flags for the original device family: WinNotification_M704's job, with a
    /// timer, socket and request of its own.
    /// </summary>
    internal class WinNotification : WinNotification_M704
    {
        private static WinNotification m_instance;

        public static new WinNotification getInstance()
        {
            if (m_instance == null)
                m_instance = new WinNotification();
            return m_instance;
        }

        public WinNotification() : base(true)
        {
            m_instance = this;
        }
    }

    /// <summary>
    /// The notification flags for the RGB device family.
    /// </summary>
    internal class WinNotification_RGB : WinNotification_M704
    {
        private static WinNotification_RGB m_instance;

        public static new WinNotification_RGB getInstance()
        {
            if (m_instance == null)
                m_instance = new WinNotification_RGB();
            return m_instance;
        }

        public WinNotification_RGB() : base(true)
        {
            m_instance = this;
        }
    }
}
