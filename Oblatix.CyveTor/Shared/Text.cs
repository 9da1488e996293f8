namespace Oblatix.CyveTor.Shared
{
    public static class Text
    {
        /// <summary>What stands between the items of a list of tags or tag sources written as one text.</summary>
        public const string TagDomain = ",";
    }
}
