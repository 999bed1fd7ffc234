using System;
using Assets.Model.Base.Gameplay.Common;
using Xunit;
using Assembly_CSharp.Tests.Session;

namespace Assembly_CSharp.Tests.Commands.World
{
    /// <summary>
    /// A test class whose tests set the user's resources and sector troops for their commands:
    /// each test gets them back as they were when it ends, for the tests that count on the
    /// new user's.
    /// </summary>
    public abstract class KeepsUserResources : IDisposable, IClassFixture<FreshStart>
    {
        private readonly Resources _resources = World.Read(u => u.Resources.Raw.Clone());
        private readonly Assets.Model.Base.Gameplay.Troops.Troops _troops = World.Read(u => u.Troops.Get().Clone());

        public virtual void Dispose()
        {
            World.Edit(u =>
            {
                u.Resources.Set(_resources);
                var troops = u.Troops.Get().CountByType;
                troops.Clear();
                foreach (var count in _troops.CountByType)
                    troops.Add(count.Key, count.Value);
            });
        }
    }
}
