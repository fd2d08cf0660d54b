/*
 * Loads a Bitmap from a manifest resource of the executing assembly, matching the name exactly,
 * and returns null when no resource matches.
 */
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Common
{
    public static class ImageObject
    {

        /// <summary>
        /// 根据 @变量的名称 得到对应的bitmap
        /// </summary>
        public static Bitmap GetResBitmap(string str)
        {
            Stream stream = FindStream(str);

            if (stream == null) return null;

            // The true argument applies the image's embedded color correction.
            return new Bitmap(stream, true);
        }

        /// <summary>
        /// 查找 指定项 得到对应的bitmap
        /// </summary>
        /// <param name="str">指定项的索引</param>
        /// <returns>对应的Stream，就是bitmap</returns>
        private static Stream FindStream(string str)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();

            string[] names = assembly.GetManifestResourceNames();//名称的集合

            foreach (string name in names)
            {
                // An exact, case-sensitive comparison, so the full resource name must be given.
                if (name == str)
                {
                    return assembly.GetManifestResourceStream(name);//得到要的项
                }
            }
            return null;
        }

    }
}
