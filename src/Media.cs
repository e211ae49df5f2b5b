/*
 * Scans a directory tree for folders holding video, audio or image files and records one row per
 * matching folder in an in-memory table. Add then replaces the matching rows of the mList database
 * table with those rows. Add drives the flow: it builds the empty table, lets the recursive
 * Add_FindFile fill it through shared fields, then runs a delete pass and an insert pass on one
 * open connection. setSkin and GetAlbumFiles reuse the same connection and command, each opening
 * and closing it around its own query.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace ElnoDor
{
    class Media
    {
        /// <summary>
        /// Shared by every method, so calls on one instance must not overlap; each method sets the
        /// connection string and opens the connection itself.
        /// </summary>
        protected OleDbConnection conn = new OleDbConnection();
        protected OleDbCommand comm = new OleDbCommand();
        string strConn = g.strConn;
        /// <summary>
        /// Replaced by a fresh table at the start of each Add call, so rows from an earlier scan
        /// are not inserted again.
        /// </summary>
        DataTable dtMList = new DataTable();
        /// <summary>
        /// Column order matters: Add reads rows by index, with 1 = mType, 2 = mID, 3 = mName, 4 =
        /// mPath and 5 = mCover, while index 0 is the local auto-numbered ID that is never written
        /// to the database.
        /// </summary>
        private DataTable CreateDtMList()
        {
            DataTable mList = new DataTable();
            DataColumn dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.Int32");    
            dc.ColumnName = "ID";
            dc.ReadOnly = true;
            dc.AutoIncrement = true;
            dc.AutoIncrementSeed = 1;   
            dc.AutoIncrementStep = 1;
           mList.Columns.Add(dc);
            mList.Columns.Add("mType",typeof(String));
            mList.Columns.Add("mID", typeof(String));
            mList.Columns.Add("mName", typeof(String));
            mList.Columns.Add("mPath", typeof(String));
            mList.Columns.Add("mCover", typeof(String));
            return mList;
        }

        /// <summary>
        /// Per-folder scan state; Add_FindFile resets these fields at the start of each folder and
        /// uses them before it recurses.
        /// </summary>
        public string mDir;
        public string mImg;
        public string mNmb;
        public string mName;
        /// <summary>
        /// iV, iM and iP are 0/1 flags meaning the current folder has a video, audio or image file
        /// that g.AddMediaType accepts.
        /// </summary>
        public int iV;
        public int iM;
        public int iP;
        public int doAdd;//是否同目录添加其它文件
        /// <summary>
        /// Appended to the timestamp in mID and incremented for each folder, so folders scanned in
        /// the same second still get different IDs, e.g. timestamp + "1000", then timestamp +
        /// "1001".
        /// </summary>
        public int idStep = 1000;
        public int mType = 1;

        /// <summary>
        /// args[0] is the root folder. Returns false if a database command throws, but an exception
        /// from conn.Open is raised to the caller.
        /// </summary>
        public bool Add(string[] args)
        {
            dtMList = CreateDtMList();
            string _dir = args[0];
            // Makes sure the root path ends in a backslash before scanning.
            if (_dir[_dir.Length - 1] != '\\')
            {
                _dir += "\\";
            }
            Add_FindFile(_dir);
            conn.ConnectionString = strConn;
            comm.Connection = conn;     
            conn.Open();
            try
            {
                #region 构造批量
                //先删除已存在的记录
                comm.Parameters.Clear();
                // Deleting by type and path first means rescanning a folder replaces its row
                // instead of adding a second one.
                comm.CommandText = "delete from mList where mType=@a and mPath=@b";
                comm.Parameters.Add(new OleDbParameter("@a", OleDbType.VarChar, 500));
                comm.Parameters.Add(new OleDbParameter("@b", OleDbType.VarChar, 500));
                // Parameters are created once and only their values change on each row, so the
                // same command object serves every row.
                for (int i_row = 0; i_row < dtMList.Rows.Count; i_row++)
                {
                    comm.Parameters["@a"].Value = dtMList.Rows[i_row][1];
                    comm.Parameters["@b"].Value = dtMList.Rows[i_row][4];
                    comm.ExecuteNonQuery();
                }
                //再添加
                comm.Parameters.Clear();
                comm.CommandText = "insert into mList(mType,mID,mName,mPath,mCover) values(@1,@2,@3,@4,@5)";
                comm.Parameters.Add(new OleDbParameter("@1", OleDbType.VarChar, 500));
                comm.Parameters.Add(new OleDbParameter("@2", OleDbType.VarChar, 500));
                comm.Parameters.Add(new OleDbParameter("@3", OleDbType.VarChar, 500));
                comm.Parameters.Add(new OleDbParameter("@4", OleDbType.VarChar, 500));
                comm.Parameters.Add(new OleDbParameter("@5", OleDbType.VarChar, 500));
                for (int i_row= 0; i_row < dtMList.Rows.Count; i_row++)
                {
                    comm.Parameters["@1"].Value = dtMList.Rows[i_row][1];
                    comm.Parameters["@2"].Value = dtMList.Rows[i_row][2];
                    comm.Parameters["@3"].Value = dtMList.Rows[i_row][3];
                    comm.Parameters["@4"].Value = dtMList.Rows[i_row][4];
                    comm.Parameters["@5"].Value = dtMList.Rows[i_row][5];
                    comm.ExecuteNonQuery();
                }
                #endregion
                return true;
            }
            catch (Exception)
            { return false; }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }

            
        }

        /// <summary>
        /// Recursive: adds a row for dir if it qualifies, then visits each non-system, non-hidden
        /// subfolder. Any exception, such as access denied, is swallowed, and that folder's
        /// remaining subfolders are skipped.
        /// </summary>
        public void Add_FindFile(string dir)
        {
            //分解目录里的文件和子目录
            DirectoryInfo d_Info = new DirectoryInfo(dir);
            try
            {
                mDir = "";
                mImg = "";
                iV = 0;
                iM = 0;
                iP = 0;
                doAdd = 0;
                mNmb = DateTime.Now.ToString("yyMMddHHmmss") + idStep;
                idStep++;
                FileInfo[] arr_files = d_Info.GetFiles("*.*");
                foreach (FileInfo file in arr_files)
                {
                    // mDir is set only when the folder has at least one file, so a folder with no
                    // files never gets a row.
                    if (mDir == "") mDir = d_Info.FullName;
                    //排除系统隐藏文件
                    if ((file.Attributes & FileAttributes.System) != FileAttributes.System
                        && (file.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        doAdd = 0;
                        switch (file.Extension.ToLower())
                        {
                            case ".avi":
                            case ".ts":
                            case ".tp":
                            case ".mkv":
                            case ".rmvb":
                            case ".rm":
                            case ".mov":
                            case ".mpg":
                            case ".mpeg":
                            case ".wmv":
                            case ".asf":
                            case ".flv":
                            case ".vob":
                            case ".mp4":
                                // Video counts only when g.AddMediaType is 0 or 1; otherwise the
                                // file is ignored.
                                if (g.AddMediaType != 0 && g.AddMediaType != 1) continue;
                                iV = 1;
                                continue;

                            case ".ape":
                            case ".flac":
                            case ".mp3":
                            case ".mpc":
                            case ".wma":
                            case ".wav":
                            case ".ogg":
                                // Audio counts only when g.AddMediaType is 0 or 2.
                                if (g.AddMediaType != 0 && g.AddMediaType != 2) continue;
                                iM = 1;
                                continue;
                            case ".jpg":                          
                            case ".jpeg":
                            case ".bmp":
                            case ".png":
                            case ".gif":
                                // Images set the flag only when g.AddMediaType is 0 or 3.
                                if (g.AddMediaType == 0 || g.AddMediaType == 3)
                                {
                                    iP = 1;
                                }
                                // The first image found becomes the cover name, even when images
                                // do not count toward the folder's type, so a music folder can
                                // still show a cover.
                                if (mImg == "") mImg = file.Name;
                                continue;
                            default:
                                continue;
                        }
                    }
                }
                // A folder qualifies if any one flag is set.
                if (iV == 1 || iM == 1 || iP == 1)
                {
                    try
                    {
                        // Takes the last path segment as the display name, e.g. D:\Music\Live
                        // gives Live.
                        mName = mDir.TrimEnd(Path.DirectorySeparatorChar);
                        mName = mName.Substring(mName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        DataRow dr = dtMList.NewRow();
                        // Video outranks audio, which outranks images: a folder with .mp3 and .jpg
                        // files under AddMediaType 0 gets type 2.
                        dr["mType"] = iV == 1 ? 1 : iM == 1 ? 2 : 3;
                        dr["mID"] = mNmb;
                        dr["mName"] = mName;
                        dr["mPath"] = d_Info.FullName;
                        dr["mCover"] = mImg;
                        dtMList.Rows.Add(dr);
                    }
                    catch
                    {
                    }
                }
                //add子目录
                DirectoryInfo[] arr_dircts = d_Info.GetDirectories();
                foreach (DirectoryInfo d_file in arr_dircts)
                {
                    //排除系统隐藏文件
                    if ((d_file.Attributes & FileAttributes.System) != FileAttributes.System
                        && (d_file.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        // Add_FindFile clears these fields again at the start of the next call.
                        mDir = "";
                        mImg = "";
                        Add_FindFile(d_file.FullName);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        //更改界面
        public bool setSkin(int sID)
        {
            // Writes the skin value to every row of the sys table; true means exactly one row was
            // changed.
            conn.ConnectionString = strConn;
            comm.Connection = conn;
            conn.Open();
            try
            {
                comm.CommandText = "update sys set skin=@1";
                // The command keeps parameters from earlier calls, and this adds @1 on top of
                // them.
                comm.Parameters.Add(new OleDbParameter("@1", OleDbType.Integer,1));
                comm.Parameters["@1"].Value = sID;
                if (comm.ExecuteNonQuery() == 1)
                {
                   
                    return true;
                }
                else 
                {
                    return false;
                }
            }
            catch (Exception) 
            {
                return false; 
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }
        //相册目录里某几类文件的完整路径，按名称排序
        public string[] GetAlbumFiles(int mid, string[] exts)
        {
            // Returns full paths of the files in the folder stored for row ID mid whose extension
            // is in exts. Each entry must be lowercase with a leading dot, such as ".jpg", because
            // it is compared to the lowercased extension.
            string path = "";
            conn.ConnectionString = strConn;
            comm.Connection = conn;
            conn.Open();
            try
            {
                comm.CommandText = "select mPath from mList where ID=@1";
                comm.Parameters.Add(new OleDbParameter("@1", OleDbType.Integer, 4));
                comm.Parameters["@1"].Value = mid;
                // A missing row gives null, and Convert.ToString turns that into an empty string,
                // so the result is an empty array. Query exceptions are passed to the caller
                // because there is no catch.
                path = Convert.ToString(comm.ExecuteScalar());
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
            List<string> files = new List<string>();
            if (path != "" && Directory.Exists(path))
            {
                // Only the folder itself is listed, not its subfolders.
                foreach (FileInfo file in new DirectoryInfo(path).GetFiles("*.*"))
                {
                    //排除系统隐藏文件
                    if ((file.Attributes & (FileAttributes.System | FileAttributes.Hidden)) == 0 && Array.IndexOf(exts, file.Extension.ToLower()) > -1)
                    {
                        files.Add(file.FullName);
                    }
                }
            }
            // Sorted by full path with the default string comparison; every path shares the same
            // folder, so this orders the files by name.
            files.Sort();
            return files.ToArray();
        }
    }
}
