namespace Oblatix.ManicTime.Common
{
    /// <summary>
    /// The group columns a source group is built from, in constructor order.
    /// </summary>
    public static class SourceGroupConverter
    {
        public const string SelectNames = "g.Id, g.DisplayName, g.FolderId, g.Color, v.Rule, g.UpdateTime, g.TextData, g.[Key], g.DeleteWhenNotUsed, g.SkipColor";
    }
}
