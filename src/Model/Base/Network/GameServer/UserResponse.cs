using Assets.Model.Base.Network.GameServer.Dto;

namespace Assets.Model.Base.Network.GameServer
{
    public class UserResponse<TValue> : GameResponse<ResponseDto>
    {
        public bool FullUserRefresh { get; private set; }
        public TValue Value { get; private set; }

        /// <summary>
        /// Set value manually from cache.
        /// </summary>
        /// <param name="value"></param>
        public void InitFromCache(TValue value)
        {
            Value = value;
        }

        protected override void OnJsonOk()
        {
            if (typeof (TValue) == typeof (Void))
            {
                ParseJson<ResponseDto>();
            }
            else
            {
                var dto = ParseJson<ResponseDto<TValue>>();
                Value = dto.Value;
            }

            // ProcessResponseDto returns false in exactly one case: the partial-update path that
            // has already normalized the user. Every other case, including an early exit, returns
            // true.
            FullUserRefresh = AppModel.ServerRequestResponse.ProcessResponseDto(Dto);
        }

        protected override void OnJsonError(GameRequest request)
        {
            // On a failed request, the pending actions taken out when it was built are returned to
            // the model.
            AppModel.ServerRequestResponse.UndoRequestDto(((GameRequest<RequestDto>)request).Dto);
        }
    }
}
