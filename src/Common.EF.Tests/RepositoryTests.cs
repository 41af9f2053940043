/*
 * Contains xUnit tests for the two generic repositories, each run against its own temporary SQLite
 * file. xUnit builds a new RepositoryTests for every test. Because of that, the constructor
 * repoints LibraryContext.ConnectionString, creates the schema and seeds one author with two books
 * before each test. Several tests check results through a separate repository, such as the one in
 * Titles, so assertions see what reached the database rather than objects still tracked in memory.
 */
using System;
using System.IO;
using System.Linq;
using Common.EF.Example;
using Common.EF.Repositories;
using Xunit;

namespace Common.EF.Tests;

using Authors = GenericIEntityDatabaseRepository<LibraryContext, Author>;
using Books = GenericNoIDDatabaseRepository<LibraryContext, Book>;

public class RepositoryTests
{
    private readonly Author _author = new() { ID = Guid.NewGuid(), Name = "Le Guin" };
    private readonly Book _book = new() { ID = Guid.NewGuid(), Title = "Lathe" };

    public RepositoryTests()
    {
        LibraryContext.ConnectionString = $"Data Source={Path.GetTempFileName()};BinaryGUID=False";
        LibraryContext.CreateSchema();
        // Set here because a field initializer cannot read another instance field such as _author.
        _book.AuthorID = _author.ID;
        using var authors = new Authors();
        using var books = new Books();
        authors.Insert(_author);
        books.Insert(_book);
        books.Insert(new Book { ID = Guid.NewGuid(), Title = "Earthsea", AuthorID = _author.ID });
    }

    private static string[] Titles()
    {
        using var books = new Books();
        return books.GetAll().Select(b => b.Title).ToArray();
    }

    [Fact]
    public void InsertStoresTheRows()
    {
        Assert.Equal(new[] { "Lathe", "Earthsea" }, Titles());
    }

    [Fact]
    public void GetAllLoadsTheIncludePath()
    {
        using var books = new Books();
        Assert.Equal(new[] { "Le Guin", "Le Guin" }, books.GetAll(["Author"]).Select(b => b.Author?.Name));
    }

    [Fact]
    public void GetByReturnsOnlyMatches()
    {
        using var books = new Books();
        Assert.Equal(new[] { "Le Guin" }, books.GetBy(b => b.Title == "Lathe", ["Author"]).Select(b => b.Author?.Name));
    }

    [Fact]
    public void SelectDistinctReturnsEachValueOnce()
    {
        using var books = new Books();
        Assert.Equal(new[] { _author.ID }, books.SelectDistinct(b => b.AuthorID));
        // Both seeded books share one author, so the distinct projection yields a single Author
        // whose Books include path loads both books.
        Assert.Equal(2, books.SelectDistinct(b => b.Author, ["Books"]).Single().Books?.Count);
    }

    [Fact]
    public void UpdateByIDChangesOrAdds()
    {
        using var authors = new Authors();
        authors.Update(new Author { ID = _author.ID, Name = "Ursula K. Le Guin" });
        // An ID not yet in the table is expected to be added rather than ignored.
        authors.Update(new Author { ID = Guid.NewGuid(), Name = "Banks" });
        authors.Save();
        using var read = new Authors();
        Assert.Equal(new[] { "Ursula K. Le Guin", "Banks" }, read.GetAll().Select(a => a.Name));
    }

    [Fact]
    public void UpdateStoresTheChange()
    {
        using var books = new Books();
        _book.Title = "The Lathe of Heaven";
        books.Update(_book);
        books.Save();
        Assert.Equal(new[] { "The Lathe of Heaven", "Earthsea" }, Titles());
    }

    [Fact]
    public void DeleteRemovesTheRow()
    {
        using var books = new Books();
        books.Delete(books.GetBy(b => b.ID == _book.ID).Single());
        books.Save();
        Assert.Equal(new[] { "Earthsea" }, Titles());
    }

    [Fact]
    public void InsertAndSaveThrowTheValidationMessage()
    {
        using var authors = new Authors();
        // The failing insert goes through its own repository, apart from authors, whose Save is
        // checked next.
        using var invalid = new Authors();
        Assert.Equal("The Name field is required.", Assert.Throws<Exception>(() => invalid.Insert(new Author { ID = Guid.NewGuid() })).Message);
        // Clearing Name on a tracked entity is expected to fail the same [Required] check when
        // Save runs.
        authors.GetBy(a => a.ID == _author.ID).Single().Name = null;
        Assert.Equal("The Name field is required.", Assert.Throws<Exception>(() => authors.Save()).Message);
    }
}
