/*
 * Defines class categories whose values are zero or distinct single bits, so members combine
 * bitwise.
 */
namespace Melmera.Internal {

    public enum GeneralClassType {

        /// <summary>
        /// As zero, this is the default of an unset field of this type.
        /// </summary>
        Unclassified = 0,
        StaticManager = 1,

        InstantiatedManager = 2,
        StaticController = 4,

        InstantiatedController = 8,

        Abstract = 64,
        Interface = 128,

        Internal = 256,

        Hidden = 512
    }

} // namespace Melmera.Internal
