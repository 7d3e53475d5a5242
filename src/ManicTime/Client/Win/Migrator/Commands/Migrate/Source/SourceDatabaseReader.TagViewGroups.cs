/*
 * Reads folders and tag view groups from the source database for migration. Each method opens its
 * own connection, builds a SQL string with the filter values written inline, and converts rows
 * lazily as they are enumerated. Because these are iterators, the connection and the
 * DisposableFactory scope open only when enumeration starts and are released when it ends or the
 * enumerator is disposed. Cancellation is checked before the query runs and before each row is
 * yielded.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading;
  using Oblatix.ManicTime.Common;

  /// <summary>
  ///   Provides methods for accessing source database
  /// </summary>
  public partial class SourceDatabaseReader {
    /// <summary>
    ///   Gets folders by owner id
    /// </summary>
    /// <param name="ct"> Cancellation token </param>
    public IEnumerable<SourceFolder> GetFoldersByOwnerId(CancellationToken ct, params string[] ownerIds) {
      using (DisposableFactory.Create("GetFolders", null))
      using (var cn = this.OpenConnection(ct)) {
        ct.ThrowIfCancellationRequested();
        // Each owner id becomes a quoted literal with embedded single quotes doubled, so a'b
        // becomes 'a''b' and a null id becomes ''.
        var sql = string.Format(
          "select Id, FolderNameId, ParentFolderId, OwnerId from Folders where OwnerId in ({0})",
          string.Join(",", ownerIds.Select(x => $"'{x?.Replace("'", "''")}'")));

        foreach (var args in cn.Query(sql, Array.Empty<KeyValuePair<string, object>>())) {
          ct.ThrowIfCancellationRequested();
          // Columns arrive as Id, FolderNameId, ParentFolderId, OwnerId. Only FolderNameId and
          // OwnerId are null-checked; Id and ParentFolderId are assumed non-null.
          yield return new SourceFolder(
            args[0].ToString(), args[1] != null ? args[1].ToString() : null, args[2].ToString(), args[3] != null ? args[3].ToString() : null);
        }
      }
    }

    /// <summary>
    ///   get groups by folder id
    /// </summary>
    /// <param name="ct"> Cancellation token </param>
    public IEnumerable<SourceGroup> GetGroupsByFolderId(CancellationToken ct, params int[] folderIds) {
      using (DisposableFactory.Create("GetGroups", null))
      using (var cn = this.OpenConnection(ct)) {
        ct.ThrowIfCancellationRequested();
        // Folder ids are ints, so they are joined as is, e.g. {3, 7} gives in (3,7). The subquery
        // keeps, for each group, only its tag view with the highest Rule among views owned by
        // those folders, so each group matches one view. Insight = 0 drops insight groups.
        var sql = string.Format(
          "select "
          + SourceGroupConverter.SelectNames
          + " from arshiving_TagViewGroup g, AppTagDatabaseInstances at, arshiving_TagView v where g.TagDatabaseInstanceId = at.Id and Insight = 0 and g.Id = v.TagViewGroupId and v.Id = ((select top 1 Id from arshiving_TagView where arshiving_TagView.TagViewGroupId = g.Id and ArchiveOwnerFolderId in ({0}) order by Rule desc))",
          string.Join(",", folderIds));

        foreach (var args in cn.Query(sql, Array.Empty<KeyValuePair<string, object>>())) {
          ct.ThrowIfCancellationRequested();
          // Indexes follow the column order of SourceGroupConverter.SelectNames; indexes 1, 6 and
          // 7 may be null.
          yield return
            new SourceGroup(
              args[0].ToString(),
              args[1] != null ? args[1].ToString() : null,
              args[2].ToString(),
              Convert.ToInt32(args[3]),
              Convert.ToInt32(args[4]),
              Convert.ToDateTime(args[5]),
              args[6] != null ? args[6].ToString() : null,
              args[7] != null ? args[7].ToString() : null,
              Convert.ToBoolean(args[8]),
              Convert.ToBoolean(args[9]));
        }
      }
    }

    /// <summary>
    ///   get groups by folder name
    /// </summary>
    /// <param name="ct"> Cancellation token </param>
    public IEnumerable<SourceGroup> GetGroupsByFolderName(CancellationToken ct, params string[] folderNames) {
      using (DisposableFactory.Create("GetGroups", null))
      using (var cn = this.OpenConnection(ct)) {
        ct.ThrowIfCancellationRequested();
        // Folders and FolderNames are joined so the filter is by folder name, with names quoted as
        // in GetFoldersByOwnerId. The Insight filter is commented out, so insight groups are
        // included. The top view is chosen per matching folder, so a group with views in several
        // named folders may be returned once per folder. Insight and Rule are appended to the
        // select list, but only indexes 0 to 9 are read below.
        var sql = $@"select {SourceGroupConverter.SelectNames}, Insight, Rule 
                             from 
 arshiving_TagViewGroup g,
 AppTagDatabaseInstances at,
 arshiving_TagView v,
 Folders f, 
 FolderNames fn
                            where 
                            g.TagDatabaseInstanceId = at.Id and
                             --  Insight = 0 and 
                            g.Id = v.TagViewGroupId and
                            v.Id = ((select top 1 Id from arshiving_TagView where arshiving_TagView.TagViewGroupId = g.Id and ArchiveOwnerFolderId = f.Id order by Rule desc)) and
                            f.FolderNameId = fn.Id
                            and name in ({string.Join(",", folderNames.Select(x => $"'{x?.Replace("'", "''")}'"))})";

        foreach (var args in cn.Query(sql, Array.Empty<KeyValuePair<string, object>>())) {
          ct.ThrowIfCancellationRequested();
          // Same row-to-SourceGroup mapping as GetGroupsByFolderId.
          yield return
            new SourceGroup(
              args[0].ToString(),
              args[1] != null ? args[1].ToString() : null,
              args[2].ToString(),
              Convert.ToInt32(args[3]),
              Convert.ToInt32(args[4]),
              Convert.ToDateTime(args[5]),
              args[6] != null ? args[6].ToString() : null,
              args[7] != null ? args[7].ToString() : null,
              Convert.ToBoolean(args[8]),
              Convert.ToBoolean(args[9]));
        }
      }
    }
  }
}
