/*
 * Reports whether a file whose full path contains ExtraAdsFileName sits directly in /sdcard or
 * directly in any immediate subfolder of /storage. The scan runs only on the first read of
 * AdsFileExist. Later reads return the cached flag, so changing ExtraAdsFileName or the files
 * afterwards has no effect.
 */
using System;
using System.IO;
using UnityEngine;

namespace CheckFile {
    public class CheckFile {
        public static string ExtraAdsFileName = "test123";

        public const string ADV_FILE_FOLDER = "/sdcard";
        public const string STORAGE_FOLDER  = "/storage";

        /// <summary>
        /// Set before the scan starts, so a scan that throws partway is not run again, and later
        /// reads return false.
        /// </summary>
        private static bool _tryToGetAdsFile;
        private static bool _adsFileExist;

        public static bool AdsFileExist {
            get {
                if (!_tryToGetAdsFile) {
                    _tryToGetAdsFile = true;

                    if (Directory.Exists(ADV_FILE_FOLDER)) {
                        try {
                            // An UnauthorizedAccessException here ends the /sdcard scan, and the
                            // search moves on to /storage.
                            foreach (string fileName in Directory.GetFiles(ADV_FILE_FOLDER)) {
                                if (fileName.Contains(ExtraAdsFileName)) {
                                    _adsFileExist = true;
                                    return _adsFileExist;
                                }
                            }
                        } catch (UnauthorizedAccessException ex) {
                            Console.WriteLine(ex);
                        }
                    }

                    if (Directory.Exists(STORAGE_FOLDER)) {
                        // Each subfolder has its own try, so one unreadable subfolder is skipped
                        // and the rest are still scanned. Deeper folders are never searched.
                        foreach (string dirName in Directory.GetDirectories(STORAGE_FOLDER)) {
                            try {
                                foreach (string fileName in Directory.GetFiles(dirName)) {
                                    if (fileName.Contains(ExtraAdsFileName)) {
                                        _adsFileExist = true;
                                        return _adsFileExist;
                                    }
                                }
                            } catch (UnauthorizedAccessException ex) {
                                Console.WriteLine(ex);
                            }
                        }
                    }
                }
                return _adsFileExist;
            }
        }

    }
}
