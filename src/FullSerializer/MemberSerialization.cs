namespace FullSerializer {
    // Common serialization patterns that an ISerializationOperator can follow.
    public enum MemberSerialization {
        /// <summary>
        /// Only public members are serialized.
        /// </summary>
        OptIn,

        /// <summary>
        /// Both private and public fields are serialized.
        /// </summary>
        OptOut,

        /// <summary>
        /// Every field except those that are marked with NonSerialize are
        /// serialized, public or not. This is the default.
        /// </summary>
        Default
    }
}
