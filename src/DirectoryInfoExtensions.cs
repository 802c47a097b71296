/*
 * Walks a directory tree to collect every file, then either stamps writable files with the current
 * UTC time or deletes the whole tree. DirtyAllFiles and DeleteRecursive both start from
 * GetAllFiles, so they see the same depth-first list.
 */
using System;
using System.Collections.Generic;
using System.IO;

//------------------------------------------------------------------------------
// Name   : DirectoryInfoExtensions
//------------------------------------------------------------------------------
public static class DirectoryInfoExtensions
{
	//===========================================================================
	public static List<FileInfo> GetAllFiles(this DirectoryInfo directory)
	{
		List<FileInfo> files = new List<FileInfo>(directory.GetFiles());
		
		// Files of this directory come first, followed by each subdirectory's files in turn,
		// gathered by recursion to any depth.
		List<DirectoryInfo> directories = new List<DirectoryInfo>(directory.GetDirectories());
		for (int i = 0; i < directories.Count; i++)
		{
			List<FileInfo> subDirectoryList = GetAllFiles(directories[i]);
			for(int j = 0; j < subDirectoryList.Count; j++)
				files.Add(subDirectoryList[j]);
		}
		
		return files;
	}
	//===========================================================================
	public static void DirtyAllFiles(this DirectoryInfo directory)
	{
		List<FileInfo> files = GetAllFiles(directory);
		for (int i = 0; i < files.Count; i++)
		{
			if(files[i].IsReadOnly)
				GameLog.warn(files[i].FullName + " was read only");
			else
				files[i].LastWriteTimeUtc = DateTime.UtcNow;
		}		
	}
	//===========================================================================
	public static void DeleteRecursive(this DirectoryInfo directory)
	{
		List<FileInfo> files = GetAllFiles(directory);
		for(int i = 0; i < files.Count; i++)
			if (files[i].IsReadOnly)
				files[i].IsReadOnly = false;

		directory.Delete(true);         
	}	
}
