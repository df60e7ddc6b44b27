// Stands in for the string table ResourceTable.ResourceStrings (DetectionTool2's hidden message
// texts), which is not in the first commit. Its members would return the table's texts. None is
// decoded here and no plain text is put in their place: every member returns a marker naming
// itself, "<hidden NAME>", so that the calling code compiles and runs.
namespace ResourceTable
{
    public static class ResourceStrings
    {
        public static string 提示 => "<hidden 提示>";

        public static string 确定 => "<hidden 确定>";

        public static string 取消 => "<hidden 取消>";

        public static string 重试 => "<hidden 重试>";

        public static string VICr0bfiaQ() => "<hidden VICr0bfiaQ>";

        public static string NU0odTjH9e() => "<hidden NU0odTjH9e>";

        public static string BvwyzNfJc5() => "<hidden BvwyzNfJc5>";

        public static string i6XogI75Mp() => "<hidden i6XogI75Mp>";
    }
}
