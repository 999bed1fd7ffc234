/*
 * A message made of a header and a body that the update machinery can merge and hash. Update takes
 * both parts from the newer copy by reference. CalcHash combines their hashes with
 * multiply-by-397-then-xor, using 0 for a null part.
 */
using Assets.Model.Base.Gameplay.Troops;
using Json;

namespace Assets.Model.Base.Gameplay.Messages.Data
{
	public class Message : IUpdatable<Message>
	{
		[JsonAttribute("h")]
		public MessageHeader Header;
		[JsonAttribute("b")]
		public MessageBody Body;

		public void Update(UserEditContext user, Message other)
		{
			Header = other.Header;
			Body = other.Body;
		}

		public int CalcHash()
		{
			int hash = Header != null ? Header.GetHashCode() : 0;
			hash = hash * 397 ^ (Body != null ? Body.GetHashCode() : 0);
			return hash;
		}
	}
}
