/*
 * Builds an in-memory folder tree from a flat list of apps, keyed by each app's
 * backslash-separated Folder path, and answers "next item" queries against it. The constructor
 * creates all nodes, keeps subfolders sorted by name as they are inserted, and then sorts each
 * folder's apps by display name. Three separate cursors serve three kinds of query: the direct
 * apps of one folder, the direct subfolder names of one folder, and a depth-first walk over a
 * folder and everything below it. Each cursor remembers the folder name it was last used with, and
 * asking about a different name (compared case-insensitively) restarts that cursor at the first
 * item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.util;

namespace com.obrotro.wing.core.xmlclient.types {
    public class AppEnumerator {
        /// <summary>
        /// Top of the tree; a path of "" or "\" resolves to this node.
        /// </summary>
        private readonly FolderNode rootFolder;
        /// <summary>
        /// Cursor for nextApp and hasMoreApps: the index of the next app to return in
        /// currentFolderNodeForAppEnum, and the folder name that node was looked up by; a null name
        /// forces a fresh lookup on the next call.
        /// </summary>
        private int currentAppIndexForAppEnum;
        private String currentFolderNameForAppEnum;
        private FolderNode currentFolderNodeForAppEnum;

        /// <summary>
        /// Cursor for the flat walk: currentAppForFlatAppEnum is a one-item lookahead, the app the
        /// next nextAppFlat call will return, or null once the walk has ended. The walk position
        /// itself is kept in the FolderNode cursor fields.
        /// </summary>
        private App currentAppForFlatAppEnum;
        private String currentFolderNameForFlatAppEnum;
        private FolderNode currentFolderNodeForFlatAppEnum;

        /// <summary>
        /// Cursor for nextFolder and hasMoreFolders, following the same scheme as the app cursor
        /// above.
        /// </summary>
        private int currentSubfolderIndexForFolderEnum;
        private String currentFolderNameForFolderEnum;
        private FolderNode currentFolderNodeForFolderEnum;

        /// <summary>
        /// Splits each app's path on backslashes and walks down from the root, creating any missing
        /// nodes. A null Folder is treated as empty, which places the app directly in the root.
        /// </summary>
        internal AppEnumerator(IEnumerable<App> apps) {
            this.rootFolder = new FolderNode { isRoot = true };
            foreach (App credInfo in apps) {
                String folderName = credInfo.Folder;
                if (folderName == null) folderName = "";
                int length = folderName.Length;
                int cIndex = 0;
                FolderNode currentFolderNode = this.rootFolder;
                // Skips one leading backslash, so "\A\B" and "A\B" reach the same node.
                if (length > 0 && folderName[0] == '\\') cIndex = 1;
                while (cIndex < length) {
                    // Every node passed on the way down counts the app, so numContainedApps ends
                    // up as the app total of that node's whole subtree. Example: one app in "\A\B"
                    // and one in "" give root 2, A 1 and B 1.
                    ++currentFolderNode.numContainedApps;
                    int ePos = cIndex;
                    while (ePos < length && folderName[ePos] != '\\') ++ePos;
                    // A doubled backslash yields an empty segment here, which becomes a folder
                    // named "".
                    String curFolderName = folderName.Substring(cIndex, ePos - cIndex);
                    cIndex = ePos;
                    // Steps past the separator so the next segment starts after it; at the end of
                    // the string there is no separator to skip.
                    if (cIndex < length) ++cIndex;
                    FolderNode existingFolderNode = null;
                    if (currentFolderNode.folders == null)
                        currentFolderNode.folders = new List<FolderNode>();
                    else {
                        // Names match case-insensitively, so "Apps" and "APPS" share one node,
                        // named after the first spelling seen. A node is created only when nothing
                        // matches, so at most one child can match.
                        foreach (FolderNode curFolder in currentFolderNode.folders) {
                            if (Strings.EqualsIgnoreCase(curFolderName, curFolder.folderName)) {
                                existingFolderNode = curFolder;
                            }
                        }
                    }
                    if (existingFolderNode != null) {
                        currentFolderNode = existingFolderNode;
                    } else {
                        FolderNode oldFolderNode = currentFolderNode;
                        currentFolderNode = new FolderNode {
                            folderName = curFolderName,
                            parentFolder = oldFolderNode
                        };
                        oldFolderNode.folders.Add(currentFolderNode);
                        // Re-sorting after each insert keeps subfolders ordered by
                        // String.CompareTo, which is culture-sensitive. nextFolder and the flat
                        // walk visit subfolders in this order.
                        oldFolderNode.folders.Sort(new Comparison<FolderNode>((a, b) => a.folderName.CompareTo(b.folderName)));
                    }
                }
                // The node that finally holds the app counts it as well.
                ++currentFolderNode.numContainedApps;
                if (currentFolderNode.apps == null)
                    currentFolderNode.apps = new List<App>();
                currentFolderNode.apps.Add(credInfo);
            }
            // Apps are sorted once, after every app has been placed.
            SortFolders(this.rootFolder);
        }

        /// <summary>
        /// Recursively sorts each folder's app list by DisplayName; subfolder lists are already in
        /// order from insertion.
        /// </summary>
        private static void SortFolders(FolderNode folder) {
            if (folder.folders != null) {
                foreach (FolderNode subFolder in folder.folders) {
                    SortFolders(subFolder);
                }
            }
            if (folder.apps != null) {
                folder.apps.Sort(new Comparison<App>((a, b) => a.DisplayName.CompareTo(b.DisplayName)));
            }
        }

        /// <summary>
        /// Resolves a path with the same separator rules and case-insensitive matching the
        /// constructor used. Returns the root for "" or "\", and null as soon as a segment has no
        /// match. folderName must not be null, because its Length is read first.
        /// </summary>
        private FolderNode FindFolder(string folderName) {
            int length = folderName.Length;
            FolderNode folder = this.rootFolder;
            int i = 0;
            if (length > 0 && folderName[0] == '\\') i = 1;
            while (i < length) {
                int ePos = i;
                while (ePos < length && folderName[ePos] != '\\') ++ePos;
                String curFolderName = folderName.Substring(i, ePos - i);
                i = ePos;
                if (i < length) ++i;

                if (folder.folders == null)
                    return null;

                var foundFolder = folder.folders.FirstOrDefault(f => Strings.EqualsIgnoreCase(f.folderName, curFolderName));
                if (foundFolder == null)
                    return null;
                folder = foundFolder;
            }
            return folder;
        }

        /// <summary>
        /// Shared body of nextApp and hasMoreApps, where advance false only peeks. If folder equals
        /// the cached name, it returns the app at the cursor index; otherwise it looks the folder
        /// up, caches it and returns its first app. Example: nextApp("X") twice gives X's first and
        /// second apps, and then nextApp("Y") followed by nextApp("X") gives Y's first app and X's
        /// first app again.
        /// </summary>
        private App SearchNextApp(string folder, bool advance) {
            if (this.currentFolderNameForAppEnum != null && Strings.EqualsIgnoreCase(this.currentFolderNameForAppEnum, folder)) {
                if (this.currentFolderNodeForAppEnum.apps == null || this.currentFolderNodeForAppEnum.apps.Count <= this.currentAppIndexForAppEnum)
                    return null;

                var returnApp = this.currentFolderNodeForAppEnum.apps[this.currentAppIndexForAppEnum];
                if (advance) {
                    ++this.currentAppIndexForAppEnum;
                }
                return returnApp;
            } else {
                // An unknown folder clears the cached name, so the next call does a fresh lookup
                // instead of reading a null node.
                this.currentFolderNodeForAppEnum = FindFolder(folder);
                if (this.currentFolderNodeForAppEnum == null) {
                    this.currentFolderNameForAppEnum = null;
                    return null;
                } else {
                    this.currentFolderNameForAppEnum = folder;
                    if (this.currentFolderNodeForAppEnum.apps == null || this.currentFolderNodeForAppEnum.apps.Count == 0)
                        return null;
                    
                    // After apps[0] is returned, the next index is 1 when consuming and 0 when
                    // peeking, so hasMoreApps followed by nextApp still returns the first app.
                    this.currentAppIndexForAppEnum = advance ? 1 : 0;
                    return this.currentFolderNodeForAppEnum.apps[0];
                }
            }
        }

        public App nextApp(string folder) {
            return this.SearchNextApp(folder, true);
        }

        /// <summary>
        /// True when nextApp with the same folder would return an app; as a side effect it opens
        /// the app cursor on that folder.
        /// </summary>
        public bool hasMoreApps(string folder) {
            return this.SearchNextApp(folder, false) != null;
        }

        /// <summary>
        /// Counts only the apps placed directly in folder, and returns 0 for an unknown folder;
        /// getNumAppsFlat counts the whole subtree.
        /// </summary>
        public int getNumApps(string folder) {
            int count = 0;
            FolderNode searchedFolder = this.FindFolder(folder);
            if (searchedFolder != null && searchedFolder.apps != null) {
                count = searchedFolder.apps.Count;
            }
            return count;
        }

        /// <summary>
        /// Uses the same cursor scheme as SearchNextApp, but over the direct subfolders. It returns
        /// a single segment name in sorted order, not a full path.
        /// </summary>
        private string searchNextFolder(string folder, bool advance) {
            if (this.currentFolderNameForFolderEnum != null && Strings.EqualsIgnoreCase(this.currentFolderNameForFolderEnum, folder)) {
                if (this.currentFolderNodeForFolderEnum.folders == null || this.currentFolderNodeForFolderEnum.folders.Count <= this.currentSubfolderIndexForFolderEnum)
                    return null;
                String retStr = this.currentFolderNodeForFolderEnum.folders[this.currentSubfolderIndexForFolderEnum].folderName;
                if (advance) {
                    ++this.currentSubfolderIndexForFolderEnum;
                }
                return retStr;
            } else {
                this.currentFolderNodeForFolderEnum = FindFolder(folder);
                if (this.currentFolderNodeForFolderEnum == null) {
                    this.currentFolderNameForFolderEnum = null;
                    return null;
                } else {
                    this.currentFolderNameForFolderEnum = folder;
                    if (this.currentFolderNodeForFolderEnum.folders == null || this.currentFolderNodeForFolderEnum.folders.Count == 0)
                        return null;

                    this.currentSubfolderIndexForFolderEnum = advance ? 1 : 0;
                    return this.currentFolderNodeForFolderEnum.folders[0].folderName;
                }
            }
        }

        public String nextFolder(string folder) {
            return this.searchNextFolder(folder, true);
        }

        public bool hasMoreFolders(string folder) {
            return this.searchNextFolder(folder, false) != null;
        }

        public int getNumFolders(string folder) {
            int count = 0;
            FolderNode searchedFolder = this.FindFolder(folder);
            if (searchedFolder != null && searchedFolder.folders != null) {
                count = searchedFolder.folders.Count;
            }
            return count;
        }

        /// <summary>
        /// Moves the flat walk forward by one app, depth-first. A folder's own apps come before its
        /// subfolders, and subfolders are visited in sorted order. The per-node cursors currentApp
        /// and currentFolder record progress, so when a subtree runs out the walk climbs to its
        /// parent and resumes there. The app found is stored in currentAppForFlatAppEnum and true
        /// is returned; at the end null is stored and false is returned.
        /// </summary>
        private bool advanceAppFlat() {
            while (true) {
                if (this.currentFolderNodeForFlatAppEnum.apps != null && this.currentFolderNodeForFlatAppEnum.currentApp < this.currentFolderNodeForFlatAppEnum.apps.Count) {
                    this.currentAppForFlatAppEnum = this.currentFolderNodeForFlatAppEnum.apps[this.currentFolderNodeForFlatAppEnum.currentApp];
                    ++this.currentFolderNodeForFlatAppEnum.currentApp;
                    return true;
                }
                if (this.currentFolderNodeForFlatAppEnum.folders != null && this.currentFolderNodeForFlatAppEnum.currentFolder < this.currentFolderNodeForFlatAppEnum.folders.Count) {
                    // The parent's cursor is bumped before descending, so coming back to the
                    // parent moves on to the next sibling instead of re-entering this one. The
                    // child's cursors are reset because they may still hold state from an earlier
                    // walk.
                    ++this.currentFolderNodeForFlatAppEnum.currentFolder;
                    this.currentFolderNodeForFlatAppEnum =
                        this.currentFolderNodeForFlatAppEnum.folders[this.currentFolderNodeForFlatAppEnum.currentFolder - 1];
                    this.currentFolderNodeForFlatAppEnum.currentApp = 0;
                    this.currentFolderNodeForFlatAppEnum.currentFolder = 0;
                } else {
                    // The walk stops when the node it started from is exhausted, which keeps it
                    // inside that folder's subtree; the flag is cleared on the way out.
                    if (this.currentFolderNodeForFlatAppEnum.isFlatEnumStart) {
                        this.currentAppForFlatAppEnum = null;
                        this.currentFolderNodeForFlatAppEnum.isFlatEnumStart = false;
                        return false;
                    }

                    // The root has no parent to climb to, so the walk ends here.
                    if (this.currentFolderNodeForFlatAppEnum.isRoot) {
                        this.currentAppForFlatAppEnum = null;
                        return false;
                    }

                    this.currentFolderNodeForFlatAppEnum = this.currentFolderNodeForFlatAppEnum.parentFolder;
                }
            }
        }

        /// <summary>
        /// Returns the lookahead and fetches its successor. For a new folder it resets and marks
        /// the start node, then calls advanceAppFlat twice: the first call loads the app that is
        /// returned, and the second leaves the following app in the lookahead. Example: folder A
        /// holds app a1 and subfolder B, which holds b1; successive calls return a1, then b1, then
        /// null.
        /// </summary>
        public App nextAppFlat(string folder) {
            App returnApp;
            if (this.currentFolderNameForFlatAppEnum != null && Strings.EqualsIgnoreCase(this.currentFolderNameForFlatAppEnum, folder)) {
                returnApp = this.currentAppForFlatAppEnum;
                if (returnApp != null) {
                    this.advanceAppFlat();
                }
                return returnApp;
            } else {
                this.currentFolderNodeForFlatAppEnum = FindFolder(folder);
                if (this.currentFolderNodeForFlatAppEnum == null) {
                    this.currentFolderNameForFlatAppEnum = null;
                    return null;
                } else {
                    this.currentFolderNameForFlatAppEnum = folder;
                    this.currentFolderNodeForFlatAppEnum.currentApp = 0;
                    this.currentFolderNodeForFlatAppEnum.currentFolder = 0;
                    this.currentFolderNodeForFlatAppEnum.isFlatEnumStart = true;
                    this.advanceAppFlat();

                    // Set returnApp after calling advanceAppFlat, which modifies this.currentAppForFlatAppEnum.
                    returnApp = currentAppForFlatAppEnum;

                    this.advanceAppFlat();

                    return returnApp;
                }
            }
        }

        /// <summary>
        /// Reports whether the lookahead holds an app. For a new folder it opens the walk and loads
        /// the first app without consuming it, so a following nextAppFlat on the same folder
        /// returns that app.
        /// </summary>
        public bool hasMoreAppsFlat(string folder) {
            if (this.currentFolderNameForFlatAppEnum != null && Strings.EqualsIgnoreCase(this.currentFolderNameForFlatAppEnum, folder)) {
                return this.currentAppForFlatAppEnum != null;
            } else {
                this.currentFolderNodeForFlatAppEnum = FindFolder(folder);
                if (this.currentFolderNodeForFlatAppEnum == null) {
                    this.currentFolderNameForFlatAppEnum = null;
                    return false;
                } else {
                    this.currentFolderNodeForFlatAppEnum.currentApp = 0;
                    this.currentFolderNodeForFlatAppEnum.currentFolder = 0;
                    this.currentFolderNameForFlatAppEnum = folder;
                    this.currentFolderNodeForFlatAppEnum.isFlatEnumStart = true;
                    return advanceAppFlat();
                }
            }
        }

        /// <summary>
        /// Uses numContainedApps from the constructor, which counts the folder and every folder
        /// below it; returns 0 for an unknown folder.
        /// </summary>
        public int getNumAppsFlat(string folder) {
            FolderNode rootFolderNode = this.FindFolder(folder);
            if (rootFolderNode == null) {
                return 0;
            }
            return rootFolderNode.numContainedApps;
        }
    }

    /// <summary>
    /// Tree node. numContainedApps counts apps here and below, and apps and folders stay null until
    /// their first item is added. currentApp, currentFolder and isFlatEnumStart hold flat-walk
    /// state in the nodes themselves, which matches the single flat cursor in AppEnumerator.
    /// </summary>
    class FolderNode {
        public String folderName;
        public int numContainedApps;
        public List<App> apps;
        public List<FolderNode> folders;
        public FolderNode parentFolder;
        public bool isRoot;
        public int currentApp;
        public int currentFolder;
        public bool isFlatEnumStart;
    }
}
