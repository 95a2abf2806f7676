/*
 * Holds the string fields that describe one downloadable file: version, type, tag, URL and name.
 */
using UnityEngine;

public struct DownFileModel
{
  public  string version;
  public  string filetype;
  public  string tagname;
  public  string fileurl;
  public  string arName;
}
