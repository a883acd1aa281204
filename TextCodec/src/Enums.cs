namespace TextCodec
{
    public enum EventOperation
    {
        Encode,
        Decode,
        CRC32
    }

    /// <summary>Sizes of the file buffer, in bytes.</summary>
    public enum BufferSize
    {
        KB1 = 1024,
        KB16 = 16384,
        KB64 = 65536,
        KB256 = 262144,
        MB1 = 1048576,
        MB4 = 4194304
    }
}
