/*
 * Saves a string array to a text file, one element per line, replacing any earlier contents.
 */
using System.Text;

namespace File_Read_Write
{
    /// <summary>
    /// テキストファイルの書き込み。
    /// </summary>
    public class File
    {
        /// <summary>
        /// 1要素1行でファイルに上書き保存します（読み込み側と同じEncoding.Default）。
        /// </summary>
        public void File_Save(string[] lines, string path)
        {
            System.IO.File.WriteAllLines(path, lines, Encoding.Default);
        }
    }
}
