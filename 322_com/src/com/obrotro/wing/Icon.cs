namespace com.obrotro.wing {

  /// Holds an image icon data for a resource
  public interface Icon {

	  /// Size in pixels of icon.  To make it
	  /// square, both dimensions in this class are
	  /// the same value in terms of setting, getting,
	  /// equals and hashcode.
	  /// @return
	  int Size {
		  // One value serves as both width and height of the square icon.
		  get;
	  }

	  /// Number of bits of color in icon
	  int ColorDepth {
		  get;
	  }
	  byte[] RawBytes {
		  get;
	  }

	  string ImageMimeType {
		  get;
	  }

	  byte[] Image {
		  get;
	  }
	  byte[] SmallImage {
		  get;
	  }
	}
}
