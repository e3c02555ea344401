namespace PriveLix.Utils.DiffEngine
{
    public enum DiffChunkType
    {
        /// <summary>Tokens that both sequences hold.</summary>
        Common,

        /// <summary>Tokens of the original replaced by those of the modified sequence (either part may be empty).</summary>
        Modified
    }
}
