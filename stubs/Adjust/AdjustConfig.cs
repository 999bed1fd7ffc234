// Stand-in for the Adjust SDK's AdjustConfig (com.adjust.sdk): holds the settings it is given.
namespace com.adjust.sdk
{
    public class AdjustConfig
    {
        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            AppToken = appToken;
            Environment = environment;
        }

        public string AppToken { get; private set; }
        public AdjustEnvironment Environment { get; private set; }
        public bool StartAutomatically { get; private set; }
        public AdjustLogLevel LogLevel { get; private set; }

        public void setStartAutomatically(bool startAutomatically)
        {
            StartAutomatically = startAutomatically;
        }

        public void setLogLevel(AdjustLogLevel logLevel)
        {
            LogLevel = logLevel;
        }

        public override string ToString()
        {
            return string.Format("token '{0}', {1}, log level {2}, start automatically {3}",
                AppToken, Environment, LogLevel, StartAutomatically);
        }
    }
}
