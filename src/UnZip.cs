/*
 * Extracts archives into a folder in two ways: RAR archives by running an external extractor whose
 * path is read from the Windows registry, and zip archives in-process with SharpZipLib.
 * CheckInstall reads the same App Paths key that unCompressRAR depends on, so a caller can test
 * for the extractor before starting. unzipFile writes each entry below the destination, skips
 * entries that resolve outside it, and then deletes the source zip. All methods are static and
 * share no state.
 */
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System;
using Microsoft.Win32;
using System.Diagnostics;

public class UnZip{

    public UnZip() {
    }

    /// <summary>
    /// 解压rar文件
    /// </summary>
    /// <param name="rarPath">rar文件路径</param>
    /// <param name="rarName">rar文件名</param>
    /// <param name="unRarPath">解压路径</param>
    /// <returns></returns>
    public static String unCompressRAR(String rarPath, String rarName, String unRarPath) {
        try {
             
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\WinRAR.exe");
            // The empty name selects the key's default value, which holds the full path of the
            // extractor executable.
            String winRarPath = rk.GetValue(string.Empty).ToString();
            rk.Close();

            if (!Directory.Exists(unRarPath)) {
                Directory.CreateDirectory(unRarPath);
            }
            // "x" keeps folder paths, and "-y" answers every prompt with yes, so the hidden window
            // never waits for input. rarName is resolved against rarPath, the working directory.
            String cmdStr = "x \"" + rarName + "\" \"" + unRarPath + "\" -y";

            //创建调用RAR的进程启动信息类
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.FileName = winRarPath;//RAR程序的调用路径名
            startInfo.Arguments = cmdStr;//要加入的输入参数
            startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            startInfo.WorkingDirectory = rarPath;

            //创建调用RAR的进程
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo = startInfo;
            process.Start();
            process.WaitForExit();//无限期等待进程 winrar.exe 退出
            process.Close();
        }
        catch (Exception ex) {
            throw ex;
        }
        // Returns the destination path exactly as it was passed in, so the caller can locate the
        // extracted files.
        return unRarPath;
    }

    /// <summary>
    /// 检测系统是否安装相应解压工具
    /// </summary>
    /// <returns></returns>
    public static Boolean CheckInstall() {
        Boolean flag = false;
        try {
             
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\WinRAR.exe");
            // If the key is absent, OpenSubKey returns null and the next call throws, which the
            // catch turns into false.
            object winRarPath = rk.GetValue(string.Empty);
            rk.Close();

            if (winRarPath == null) {
                flag = false;
            } else {
                flag = true;
            }
        }
        catch (System.Exception) {
            flag = false;
        }
        return flag;
    }


    /// <summary>
    /// Resolves both paths to absolute form and checks that the entry lies under the destination
    /// root. For example, destPath "C:/out" with entry "../x.txt" resolves to "C:\x.txt", which
    /// does not start with "C:\out\", so the result is false.
    /// </summary>
    private static bool IsInsideFolder(string destPath, string entryName) {
        string root = Path.GetFullPath(destPath + "/");
        // The trailing separator stops a sibling folder such as "C:\outer" from matching the root
        // "C:\out".
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
            root += Path.DirectorySeparatorChar;
        }
        string target = Path.GetFullPath(destPath + "/" + entryName);
        return target.StartsWith(root, StringComparison.Ordinal);
    }

    public static void unzipFile(string zipFile, string destPath) {
        ZipFile zipfile = new ZipFile(zipFile);
        foreach (ZipEntry zipEntry in zipfile) {
            Console.WriteLine(zipEntry.Name);
            if (!IsInsideFolder(destPath, zipEntry.Name)) {
                UnityEngine.Debug.LogError("zipEntry--->" + zipEntry.Name + " is outside " + destPath + ", skipped");
                continue;
            }
            // The stream is opened for every entry, so both branches close it.
            Stream inStream = zipfile.GetInputStream(zipEntry);
            if (zipEntry.IsDirectory) {
                if (!Directory.Exists(destPath + "/" + zipEntry.Name)) {
                    Directory.CreateDirectory(destPath + "/" + zipEntry.Name);
                }
                inStream.Close();
            } else {
                // FileMode.Create replaces any existing file with the same name.
                Stream outStream = new FileStream(destPath + "/" + zipEntry.Name, FileMode.Create);
                        byte[] data = new byte[1024];
                        int size = 0;
                        // Copies the entry in 1024-byte chunks until Read returns 0 at the end of
                        // the entry.
                        while ((size = inStream.Read(data, 0, 1024)) > 0) {
                            outStream.Write(data, 0, size);
                        }
                         
                        inStream.Close();
                        outStream.Close();
                    }
                }

                // Closing the archive releases its file before the source zip is deleted below.
                zipfile.Close();

                if (File.Exists(zipFile)) {
                    UnityEngine.Debug.LogError("zipFile--->" + zipFile + "delete success!");
                    File.Delete(zipFile);
                }
            }
        }
