using System;

namespace com.obrotro.authentication.tokens {
	/// <summary>
	/// A user of a directory tree (NDS): the user's name, the tree and the password.
	/// </summary>
	[Serializable]
	public class NDSCredentials : ChangeablePasswordBasedAccessToken {
		private readonly string name;
		private readonly string tree;

		public NDSCredentials(string name, string tree, string password) : base(password) {
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			if (password == null) {
				throw new ArgumentNullException("password");
			}
			this.name = name;
			this.tree = tree ?? "";
		}

		public string Name {
			get {
				checkState();
				return name;
			}
		}

		public string Tree {
			get {
				checkState();
				return tree;
			}
		}

		/// <summary>"tree\name", or the name alone without a tree.</summary>
		public override string UserIdentity {
			get { return Tree.Length > 0 ? Tree + "\\" + Name : Name; }
		}

		public override string ShortUserName {
			get { return Name; }
		}

		public override AccountIdentity AccountIdentity {
			get { return new AccountIdentity(name, tree, "NDS"); }
		}
	}
}
