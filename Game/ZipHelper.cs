/*
 * Declares ZipHelper, a class with no members or behavior.
 */
using UnityEngine;
using System.IO.Compression;
public class ZipHelper
{

}
