/*
 * Declares plain data types for text handling: enums for caret, masking, overflow, tags and
 * texture mapping, small structs describing pages, sprites and parsed tags, and an interface for
 * rebuildable text elements. None of them carries behavior; other code fills and reads them.
 */
namespace TMPro
{
    public enum CaretPosition
    {
        None = 0,
        Left = 1,
        Right = 2,
    }

    public enum Compute_DistanceTransform_EventTypes { Processing, Completed };

    /// <summary>
    /// Interface to implement a Text element such as Text Mesh Pro - Text and legacy Text.
    /// </summary>
    public interface ITextElement
    {
        void Rebuild(UnityEngine.UI.CanvasUpdate update);

        int GetInstanceID();

        UnityEngine.Material sharedMaterial { get; }
    }



    /// <summary>
    /// Marked serializable, so Unity saves both typeface references with whatever object holds this
    /// struct.
    /// </summary>
    [System.Serializable]
    public struct TMP_FontWeights
    {
        public TMP_FontAsset regularTypeface;
        public TMP_FontAsset italicTypeface;
    }


    public enum MaskingOffsetMode
    {
        Percentage,
        Pixel,
    }


    public enum MaskingTypes
    {
        MaskOff = 0,
        MaskHard = 1,
        MaskSoft = 2,
    }

    public struct TMP_PageInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseLine;
        public float descender;
    }
    public enum TMP_TextElementType { Character, Sprite };

    public struct TMP_SpriteInfo
    {
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;
    }

    public struct TagAttribute
    {
        public int startIndex;
        public int length;
        public int hashCode;
    }

    /// <summary>
    /// Values are distinct bits, so a tag value can be tested with bitwise masks; None is zero and
    /// matches no bit.
    /// </summary>
    public enum TagType { None = 0x0, NumericalValue = 0x1, StringValue = 0x2, ColorValue = 0x4 }

    /// <summary>
    /// Unlike TagType, these are plain sequential values, not bit flags.
    /// </summary>
    public enum TagUnits { Pixels = 0x0, FontUnits = 0x1, Percentage = 0x2 }

    /// <summary>
    /// List of TextOverflow Mode
    /// </summary>
    public enum TextOverflowModes
    {
        Overflow = 0,
        Ellipsis = 1,
        Masking = 2,
        Truncate = 3,
        ScrollRect = 4,
        Page = 5
    }
    /// <summary>
    /// Text Rendering Flags
    /// </summary>
    public enum TextRenderFlags
    {
        DontRender = 0x0,
        /// <summary>
        /// Render sets all eight low bits, while DontRender clears them.
        /// </summary>
        Render = 0xFF
    }
    public enum TextureMappingOptions
    {
        Character = 0,
        Line = 1,
        Paragraph = 2,
        MatchAspect = 3
    }

    /// <summary>
    /// Refers to a parsed tag's name and value by hash codes and by index and length integers
    /// rather than by strings.
    /// </summary>
    public struct XML_TagAttribute
    {
        public int nameHashCode;
        public TagType valueType;
        public int valueStartIndex;
        public int valueDecimalIndex;
        public int valueLength;
        public int valueHashCode;
    }
}
