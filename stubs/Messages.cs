// 代替品(stand-in): 本体プログラムの隠し文字列表 Messages.az の代わり。
// 文字列は解読せず、キーをそのまま文字列で返す。
static class Messages
{
    public static string az(int key)
    {
        return key.ToString();
    }
}
