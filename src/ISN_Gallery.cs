/// <summary>
/// PNG is 0 and therefore the default; JPEG is 1.
/// </summary>
public enum IOSGalleryLoadImageFormat {PNG, JPEG}

/// <summary>
/// Image source
/// </summary>
public enum ISN_ImageSource {
	/// <summary>
	/// Values are implicit, Library = 0, Album = 1, Camera = 2, so inserting a member shifts the
	/// later ones.
	/// </summary>
	Library, 	/// The library presents a list of all available movies and all albums, including Camera Roll, Photo Stream, Events, Saved Photos, and so on.
	Album,		/// The album is an LRU list of previously-captured pictures or video.
	Camera 		/// The camera device is the default video input.
}
