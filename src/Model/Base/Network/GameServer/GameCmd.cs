/*
 * Four game command shapes, differing by whether they send an input value and whether they expect
 * a typed output. Init builds the matching GameRequest and stores it as Request; typed-output
 * variants seal OnOk and pass Response.Dto to the abstract OnOk(TOut).
 */
using Json;

namespace Assets.Model.Base.Network.GameServer
{
    public abstract class GameCmd : BaseGameCmd<GameRequest, GameResponse>
    {
        protected GameCmd() {
        }

        protected GameRequest Init(string method) {
            return Request = new GameRequest(method);
        }
    }

    /// <summary>
    /// Sends a typed input but uses the untyped GameResponse, so there is no typed OnOk.
    /// </summary>
    public abstract class GameCmdNoResult<TIn> : BaseGameCmd<GameRequest<TIn>, GameResponse>
    {
        protected GameCmdNoResult() {
        }

        protected GameRequest<TIn> Init(string method, TIn data) {
            return Request = new GameRequest<TIn>(method, data);
        }
    }

    public abstract class GameCmd<TOut> : BaseGameCmd<GameRequest, GameResponse<TOut>>
    {
        protected GameCmd() {
        }

        protected GameRequest Init(string method) {
            return Request = new GameRequest(method);
        }

        /// <summary>
        /// Sealed so subclasses only see the typed result taken from Response.Dto.
        /// </summary>
        sealed protected override void OnOk() {
            OnOk(Response.Dto);
        }

        protected abstract void OnOk(TOut result);
    }

    public abstract class GameCmd<TIn, TOut> : BaseGameCmd<GameRequest<TIn>, GameResponse<TOut>>
    {
        protected GameCmd() {
        }

        protected GameRequest<TIn> Init(string cmdName, TIn input) {
            return Request = new GameRequest<TIn>(cmdName, input);
        }

        sealed protected override void OnOk() {
            OnOk(Response.Dto);
        }

        protected abstract void OnOk(TOut result);
    }
}
