namespace Assets.Dependencies.Kayako.Commands
{
    /// <summary>
    /// Finds, or makes on first use, the help desk user of this device and hands it to the support
    /// with the user's tickets (an empty list for a user who has none).
    /// </summary>
    public class LoadUserCmd : BaseKayakoCmd
    {
        private readonly ISupport _support;
        private readonly string _appId;
        private readonly string _lang;
        private readonly string _deviceGuid;
        private readonly string _userName;

        public LoadUserCmd(ISupport support, string appId, string lang, string deviceGuid, string userName)
            : base("LoadUser")
        {
            _support = support;
            _appId = appId;
            _lang = lang;
            _deviceGuid = deviceGuid;
            _userName = userName;
        }

        protected override void Action()
        {
            var user = _support.Client.Extensions.GetUser(_appId, _lang, _deviceGuid, _userName);
            _support.UpdateUser(user);
            _support.UpdateTickets(_support.Client.Extensions.GetTickets(user.UserId, user.DepartmentId));
        }
    }
}
