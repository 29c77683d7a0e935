namespace GooglePlayGames.BasicApi {
    /// <summary>
    /// A gravity constant is a code that tells the Games SDK
    /// where on the screen it should attempt to place pop ups.
    /// The gravity is a combination of horizontal and vertical components and one
    /// component (vertical or horizontal) must be specified. For example,
    /// TOP | LEFT and CENTER both are valid but CENTER_HORIZONTAL is invalid.
    /// </summary>
    public enum Gravity {
        /// <summary>
        /// Values combine bitwise, for example TOP | LEFT = 0x30 | 0x03 = 0x33.
        /// </summary>
        TOP = 0x30,
        BOTTOM = 0x50,
        LEFT = 0x03,
        RIGHT = 0x05,
        CENTER_HORIZONTAL = 0x01
    }
}
