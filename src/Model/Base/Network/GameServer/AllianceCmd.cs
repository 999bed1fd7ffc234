/*
 * Alliance-scoped game commands. Each request wraps its value in an AllianceRequestDto, which
 * ServerAllianceRequestResponse fills with the common fields. The alliance id then selects an
 * AllianceNote whose segment goes into the URI, and the body is serialized at send time. The
 * response is parsed according to its value type, and ProcessResponseDto decides whether it was a
 * full alliance refresh. That result routes OnOk to OnOkFull or OnOkPartial, and the typed variant
 * passes the response value to them.
 */
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Network.GameServer.Dto;
using Json;

namespace Assets.Model.Base.Network.GameServer
{
    public class AllianceCmd : BaseAllianceCmd<Void, Void>
    {
        public AllianceCmd()
            : base()
        {
        }

        /// <summary>
        /// For the Void input the value is null, and OnSending builds a plain AllianceRequestDto
        /// without the o field.
        /// </summary>
        protected AllianceRequest<Void> Init(string method) {
            return Request = new AllianceRequest<Void>(method, null);
        }
    }

    public class AllianceCmd<TIn> : BaseAllianceCmd<TIn, Void>
    {
        public AllianceCmd()
            : base()
        {
        }

        protected AllianceRequest<TIn> Init(string method, TIn data) {
            return Request = new AllianceRequest<TIn>(method, data);
        }
    }

    public class AllianceCmd<TIn, TOut> : BaseAllianceCmd<TIn, TOut>
    {
        public AllianceCmd()
            : base()
        {
        }

        protected AllianceRequest<TIn> Init(string method, TIn data) {
            return Request = new AllianceRequest<TIn>(method, data);
        }

        /// <summary>
        /// The typed overloads receive Response.Value, which is set only when TOut is not Void.
        /// </summary>
        sealed protected override void OnOkFull() {
            OnOkFull(Response.Value);
        }

        sealed protected override void OnOkPartial() {
            OnOkPartial(Response.Value);
        }

        protected virtual void OnOkFull(TOut output) {

        }

        protected virtual void OnOkPartial(TOut output)
        {

        }
    }

    public abstract class BaseAllianceCmd<TIn, TOut> : BaseGameCmd<AllianceRequest<TIn>, AllianceResponse<TOut>>
    {
        protected BaseAllianceCmd()
            : base()
        {
            // проставляем общую категорию для всех запросов "Альянс"
            // можно не задавать кастомные категории для запросов альянса
            EventCategory = Common.Analytics.EventCategory.Alliance;
        }

        /// <summary>
        /// FullAllianceRefresh is set in OnJsonOk, so this branch depends on the response having
        /// been parsed first.
        /// </summary>
        sealed protected override void OnOk() {
            if (Response.FullAllianceRefresh) {
                OnOkFull();
            } else {
                OnOkPartial();
            }
        }

        protected virtual void OnOkFull() {

        }

        protected virtual void OnOkPartial() {

        }
    }

    public class AllianceRequest<TValue> : GameRequest<AllianceRequestDto>
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public TValue Value { get; private set; }

        public AllianceRequest(string method, TValue value)
            : base(method) {
            Value = value;
        }

        protected override void OnSending()
        {
            // The value is only logged, not rejected, and it would still be nested inside a new
            // dto.
            if (Value is AllianceRequestDto) {
                Log.ErrorFormat("The value must not be RequestDto type: {0}", Value.GetType().Name);
            }

            // Example: TValue of Void sends only the common fields; TValue of long sends them plus
            // the value under o.
            AllianceRequestDto dto = (typeof(TValue) == typeof(Void))
                ? new AllianceRequestDto()
                : new AllianceRequestDto<TValue> {
                    Value = Value
                };

            // The note lookup below uses dto.AllianceId after this call; an id missing from
            // AppModel.AllianceNotes fails the send.
            AppModel.ServerAllianceRequestResponse.InitRequestDto(dto);

            // выбираем объект AllianceNote из списка известных альянсов
            AllianceNote allianceNote = AppModel.AllianceNotes[dto.AllianceId];

            // NOTE: записываем сегмент альянса в URI
            SetSegment(allianceNote.SegmentId);

            // Dto and Json are set here at send time rather than in the constructor, so they
            // reflect the state current when the request is sent.
            Dto = dto;
            Json = dto.ToJsonStr();
        }
    }

    public class AllianceResponse<TValue> : GameResponse<AllianceResponseDto>
    {
        public TValue Value { get; private set; }
        public bool FullAllianceRefresh { get; private set; }

        protected override void OnJsonOk()
        {
            // Void responses are parsed as the base dto; otherwise the typed dto's o field becomes
            // Value.
            if (typeof(TValue) == typeof(Void)) {
                this.ParseJson<AllianceResponseDto>();
            }
            else {
                var response = this.ParseJson<AllianceResponseDto<TValue>>();
                Value = response.Value;
            }

            // Runs after parsing and records whether the caller takes the full or the partial OK
            // path.
            FullAllianceRefresh = AppModel.ServerAllianceRequestResponse.ProcessResponseDto(Dto);
        }
    }
}
