/*
 * Runs the repositories end to end against a freshly deleted and recreated library.db. It inserts
 * and updates rows through two repositories and saves them, then shows a validation failure. After
 * that it reads back through a new repository with include paths and distinct projections, and
 * deletes one book.
 */
using System;
using System.IO;
using System.Linq;
using Common.EF.Example;
using Common.EF.Repositories;

File.Delete("library.db");
LibraryContext.CreateSchema();
var author = new Author { ID = Guid.NewGuid(), Name = "Le Guin" };
var book = new Book { ID = Guid.NewGuid(), Title = "Lathe", AuthorID = author.ID };
using (var authors = new GenericIEntityDatabaseRepository<LibraryContext, Author>())
using (var books = new GenericNoIDDatabaseRepository<LibraryContext, Book>())
{
    authors.Insert(author);
    books.Insert(book);
    books.Insert(new Book { ID = Guid.NewGuid(), Title = "Earthsea", AuthorID = author.ID });
    // A new Author object carrying an existing ID, not the tracked instance, is passed in to
    // rename the stored author.
    authors.Update(new Author { ID = author.ID, Name = "Ursula K. Le Guin" });
    authors.Save();
    book.Title = "The Lathe of Heaven";
    books.Update(book);
    books.Save();
    try
    {
        // Name is left null, which the [Required] attribute rejects; the message is printed
        // instead of ending the program.
        authors.Insert(new Author { ID = Guid.NewGuid() });
    }
    catch (Exception ex)
    {
        Console.WriteLine("Invalid insert: " + ex.Message);
    }
}
using var reader = new GenericNoIDDatabaseRepository<LibraryContext, Book>();
foreach (var row in reader.GetAll(["Author"]))
    Console.WriteLine($"GetAll: {row.Title} by {row.Author.Name}");
foreach (var row in reader.GetBy(b => b.Title == "Earthsea", ["Author"]))
    Console.WriteLine($"GetBy: {row.Title} by {row.Author.Name}");
foreach (var id in reader.SelectDistinct(b => b.AuthorID))
    Console.WriteLine($"SelectDistinct: {id}");
foreach (var a in reader.SelectDistinct(b => b.Author, ["Books"]))
    Console.WriteLine($"SelectDistinct: {a.Name}, {a.Books.Count} books");
reader.Delete(reader.GetBy(b => b.Title == "Earthsea").Single());
reader.Save();
Console.WriteLine($"Delete: {reader.GetAll().Count()} book left");
