namespace SyviZo.Helpers
{
    /// <summary>
    /// The product's own init data for the licensing library.
    /// </summary>
    public static class TLLIntegrationHelper
    {
        public const string InitChunk = "NordeLix PST Split Tool 3.2";
    }
}
