/*
 * These tests check the data store through data and path. Entries are written as [key:value]
 * joined by commas, and adding an existing key keeps one entry with the new value. Loading a
 * missing key throws KeyNotFoundException, and replace leaves the file alone for an absent key.
 * check, find, view and clear report on the file's state.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

public class DataOptionsTests : HomeFolder
{
    [Fact]
    public void AddLoadAndRemoveKeepEntriesInTheFile()
    {
        data.add(path, "new-user", "Ann/0");
        data.add(path, "value", "1");
        data.add(path, "value", "2");
        // Adding "value" twice leaves one entry with the later value 2, behind new-user in
        // first-added order.
        Assert.Equal("[new-user:Ann/0],[value:2]", File.ReadAllText(path));
        Assert.Equal("Ann/0", data.load(path, "new-user"));
        Assert.Throws<KeyNotFoundException>(() => data.load(path, "score1"));

        data.remove(path, "new-user");
        Assert.Equal("[value:2]", File.ReadAllText(path));
    }

    [Fact]
    public void ReplaceChangesOnlyAKeyThatIsThere()
    {
        data.add(path, "a", "1");
        // Traced: a:1 becomes b:2, then c:2, then c:3. The three calls on "missing" must leave
        // [c:3] untouched.
        data.replace.all(path, "a", "b", "2");
        data.replace.key(path, "b", "c");
        data.replace.value(path, "c", "3");
        data.replace.value(path, "missing", "4");
        data.replace.key(path, "missing", "d");
        data.replace.all(path, "missing", "e", "5");
        Assert.Equal("[c:3]", File.ReadAllText(path));
    }

    [Fact]
    public void CheckFindViewAndClear()
    {
        // check gives the strings "true"/"false", and view prints a message for a file that does
        // not exist yet.
        Assert.Equal("false", data.check.all(path));
        Assert.Contains("파일이 존재하지 않습니다", Output(() => data.view(path)));

        data.add(path, "score1", "100");
        data.add(path, "score2", "100");
        Assert.Equal("true", data.check.all(path));
        Assert.Equal("true", data.check.key(path, "score2"));
        Assert.Equal("false", data.check.key(path, "score3"));
        // find counts the entries whose value is "100": score1 and score2 give 2.
        Assert.Equal(2, data.find(path, "100"));
        Assert.Contains("[score1:100],[score2:100]", Output(() => data.view(path)));

        data.clear(path);
        Assert.Equal("false", data.check.all(path));
        // After clear, view prints a different message than for a missing file.
        Assert.Contains("파일이 비어 있습니다", Output(() => data.view(path)));
    }
}
