using System;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Network.GameServer.Dto;
using Json;

namespace Assets.Model.Base.Network.GameServer
{
    /// <summary>
    /// Marks that a command has no input or no output. It cannot be instantiated, so a value of
    /// this type is always null.
    /// </summary>
    public sealed class Void
    {
        private Void()
        {
        }
    }


    public class UserRequest<TValue> : GameRequest<RequestDto>
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public UserRequest(string method, TValue value)
            : base(method)
        {
            Value = value;
        }

        public TValue Value { get; private set; }

        protected override void OnSending()
        {
            if (Value is RequestDto)
            {
                Log.ErrorFormat("The value must not be RequestDto type: {0}", Value.GetType().Name);
            }

            // Without an input value a plain RequestDto is sent; otherwise the value is wrapped in
            // the generic RequestDto.
            var dto = (typeof (TValue) == typeof (Void)) ? new RequestDto() : new RequestDto<TValue> {Value = Value};

            // Pending user actions and client state are attached to every request as it is sent.
            AppModel.ServerRequestResponse.InitRequestDto(dto);

            Dto = dto;
            Json = JsonMain.ToJsonStr(dto, false);
        }
    }
}
