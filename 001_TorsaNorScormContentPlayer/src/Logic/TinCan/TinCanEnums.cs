using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{

    /// <summary>
    /// Groups spec versions that share behaviour.
    /// </summary>
    public enum TinCanVersionFamily
    {
        V0_9,
        V0_95,
        V1_0_x
    }

    /// <summary>
    /// Versions without their own family attribute fall back to the family set on the enum type.
    /// </summary>
    [TinCanVersionFamily(TinCanVersionFamily.V0_9)]
    [JsonConverter(typeof(JsonEnumConverter<TinCanVersion>))]
    public enum TinCanVersion
    {
        /// <summary>
        /// No version known (e.g. a statement not yet stamped); kept out of the way of V0_9 = 0.
        /// </summary>
        UNKNOWN = -1,
        V0_9 = 0,
        [TinCanVersionFamily(TinCanVersionFamily.V0_95)]
        V0_95,

        /// <summary>
        /// All 1.0.x versions share one family.
        /// </summary>
        [TinCanVersionFamily(TinCanVersionFamily.V1_0_x)]
        V1_0_0,
        [TinCanVersionFamily(TinCanVersionFamily.V1_0_x)]
        V1_0_1,
        [TinCanVersionFamily(TinCanVersionFamily.V1_0_x)]
        V1_0_2,
        [TinCanVersionFamily(TinCanVersionFamily.V1_0_x)]
        V1_0_3
    }

}
