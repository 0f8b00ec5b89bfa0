/*
 * Saves, loads and deletes PNG files named fileName + ".png" under Application.persistentDataPath,
 * so callers pass the name without an extension.
 */
using UnityEngine;

using System.IO;
namespace LansaRen.Utility{
	public static class ImageIO{
		public static void SaveTexture2D(string fileName, Texture2D texture){
			byte[] bytes = texture.EncodeToPNG();
			File.WriteAllBytes(Application.persistentDataPath + "/" + fileName + ".png",bytes);
		}

		/// <summary>
		/// Returns null when the file is absent. The sample texture supplies only the starting size
		/// and format, and LoadImage then resizes the new texture to the PNG's own dimensions.
		/// </summary>
		public static Texture2D LoadTexture2D(string fileName, Texture2D sampleTexture){
            string path = Application.persistentDataPath + "/" + fileName + ".png";
            if (System.IO.File.Exists(path))
            {
                Debug.Log("file exist load texture");
                var bytes = System.IO.File.ReadAllBytes(Application.persistentDataPath + "/" + fileName + ".png");
			    Texture2D t = new Texture2D(sampleTexture.width, sampleTexture.height, sampleTexture.format, false);
			    t.LoadImage(bytes);
			    t.Apply();
			    return (t);
            }
            return null;
        }

        /// <summary>
        /// Does nothing when the file does not exist.
        /// </summary>
        public static void DeleteTexture2D(string fileName)
        {
            string path = Application.persistentDataPath + "/" + fileName + ".png";
            if (System.IO.File.Exists(path))
            {
                Debug.LogErrorFormat("file exist, delete file {0} ", path);
                File.Delete(path);
            }
        }
	}

}
