// Stands in for Unity's assets and media components (Sprite, Texture2D, AudioClip, AudioSource, Animator, Camera, Canvas).
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class Sprite : Object { }

	public class Texture : Object
	{
		internal int w, h;
		public int width => w;
		public int height => h;
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public sealed class Texture2D : Texture
	{
		byte[] png;
		TextureFormat fmt = TextureFormat.RGBA32;
		Texture2D() { w = h = 2; }
		public Texture2D(int width, int height) { w = width; h = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { fmt = format; }
		public TextureFormat format => fmt;

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			png = (byte[])data.Clone();
			// Unlike Unity, no pixels are decoded: only a PNG header's width and height are read.
			if (data.Length >= 24 && data[12] == 'I' && data[13] == 'H' && data[14] == 'D' && data[15] == 'R')
			{
				w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			}
			return true;
		}

		public byte[] EncodeToPNG() => png != null ? (byte[])png.Clone() : BlankPng(Math.Max(w, 1), Math.Max(h, 1));
		public void Apply() { }

		static byte[] BlankPng(int width, int height)
		{
			var raw = new byte[(width * 3 + 1) * height];
			var idat = new MemoryStream();
			using (var z = new ZLibStream(idat, CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
			var ms = new MemoryStream();
			ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new byte[13];
			Put(ihdr, 0, width); Put(ihdr, 4, height);
			ihdr[8] = 8; ihdr[9] = 2;
			Chunk(ms, "IHDR", ihdr);
			Chunk(ms, "IDAT", idat.ToArray());
			Chunk(ms, "IEND", new byte[0]);
			return ms.ToArray();
		}
		static void Put(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[12 + data.Length];
			Put(b, 0, data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			Array.Copy(data, 0, b, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			Put(b, 8 + data.Length, (int)~crc);
			s.Write(b, 0, b.Length);
		}
	}

	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public sealed class AudioSource : Behaviour
	{
		bool playing;
		int playFrame;
		double playTime;
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public AudioClip clip { get; set; }
		public bool isPlaying => playing && (loop || Time.frameCount == playFrame || Engine.now < playTime + (clip != null ? clip.length : 0));
		public void Play() { playing = true; playFrame = Time.frameCount; playTime = Engine.now; }
		public void Stop() { playing = false; }
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		internal bool settled;
		/// <summary>
		/// Fixed at one second for every state, where Unity gives the state's real length.
		/// </summary>
		public float length => 1;
		public bool IsName(string name) => settled || name == state;
	}

	// Has no clips: a trigger shows its state for the frame it happened in, then the
	// animator is back at rest, where every state name matches.
	public class Animator : Behaviour
	{
		string state;
		int stateFrame = -1;

		void Enter(string name) { state = name; stateFrame = Time.frameCount; }
		public void SetBool(string name, bool value) { }
		public void SetTrigger(string name) { Enter(name); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			bool settled = Time.frameCount > stateFrame;
			if (settled) state = null;
			return new AnimatorStateInfo { state = state, settled = settled };
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				var cams = GameObject.FindGameObjectsWithTag("MainCamera");
				foreach (var g in cams) { var c = g.GetComponent<Camera>(); if (c != null) return c; }
				// With no tagged camera a new one is made and returned, where Unity returns null.
				var n = new GameObject("Main Camera") { tag = "MainCamera" };
				return n.AddComponent<Camera>();
			}
		}
		/// <summary>
		/// Returns the position unchanged, where Unity maps it through the camera's projection.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
	}

	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
	}
}
