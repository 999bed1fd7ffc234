/*
 * Wraps a reference to user-owned data so that it can only be set or read while a user context is
 * supplied. The static Make only infers T for the struct's constructor. Equality follows the
 * wrapped object: Equals uses object.Equals, while == and != compare references.
 */
using System;

namespace Assets.Model.Base.Gameplay
{
    public static class UserRef
    {
        public static UserRef<T> Make<T>(UserReadContext user, T reference)
            where T : class, IUpdatable<T>
        {
            return new UserRef<T>(user, reference);
        }
    }

    public struct UserRef<T>
        where T : class, IUpdatable<T>
    {
        private T _reference;

        public UserRef(UserReadContext user, T reference)
        {
            // A struct constructor must assign every field before it can call an instance method
            // such as Set.
            _reference = null;
            Set(user, reference);
        }

        public bool IsNull
        {
            get { return _reference == null; }
        }

        public void Set(UserReadContext user, T reference)
        {
            // The context is only checked for null; it is not stored or tied to the reference.
            if (user == null)
                throw new ArgumentNullException("user");

            _reference = reference;
        }

        public T Get(UserReadContext context)
        {
            if (context == null) 
                throw new ArgumentNullException("context", "User Context must be valid.");

            // The same stored reference is returned whichever non-null context is passed.
            return _reference;
        }

        public void Reset()
        {
            _reference = null;
        }

        public bool Equals(UserRef<T> other)
        {
            return object.Equals(_reference, other._reference);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is UserRef<T> && Equals((UserRef<T>) obj);
        }

        public override int GetHashCode()
        {
            // A null reference hashes to 0, consistent with two null references being equal.
            return _reference == null ? 0 : _reference.GetHashCode();
        }

        /// <summary>
        /// Unlike Equals, this compares references only, so two distinct objects that are equal by
        /// their own Equals still differ here.
        /// </summary>
        public static bool operator ==(UserRef<T> a, UserRef<T> b)
        {
            return a._reference == b._reference;
        }

        public static bool operator !=(UserRef<T> a, UserRef<T> b)
        {
            return !(a._reference == b._reference);
        }
    }
}
