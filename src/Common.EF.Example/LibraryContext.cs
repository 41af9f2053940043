/*
 * Defines two EF6 entities, Author and Book, linked by Book.AuthorID, and a SQLite-backed
 * DbContext over them. SQLiteConfiguration, attached through the DbConfigurationType attribute,
 * registers the SQLite providers and turns off EF's database initializer. As a result, the tables
 * exist only after CreateSchema runs its raw SQL. Every LibraryContext opens a new connection from
 * the static ConnectionString, which callers may reassign before constructing one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using Common.EF.Repositories;

namespace Common.EF.Example;

public class Author : IEntity
{
    public Guid ID { get; set; }
    public bool IsArchived { get; set; }
    [Required]
    public string Name { get; set; }
    public ICollection<Book> Books { get; set; }
}

public class Book : IEntity
{
    public Guid ID { get; set; }
    public bool IsArchived { get; set; }
    public string Title { get; set; }
    public Guid AuthorID { get; set; }
    public Author Author { get; set; }
}

public class SQLiteConfiguration : DbConfiguration
{
    public SQLiteConfiguration()
    {
        SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
        SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
        SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
        // With no initializer, EF never creates or checks the schema, so CreateSchema must run on
        // an empty database before any other use.
        SetDatabaseInitializer<LibraryContext>(null);
    }
}

[DbConfigurationType(typeof(SQLiteConfiguration))]
public class LibraryContext : DbContext
{
    /// <summary>
    /// BinaryGUID=False makes SQLite store Guid keys as text rather than as blobs.
    /// </summary>
    public static string ConnectionString = "Data Source=library.db;BinaryGUID=False";

    public LibraryContext()
        : base(new SQLiteConnection(ConnectionString), true)
    {
    }

    public DbSet<Author> Authors { get; set; }
    public DbSet<Book> Books { get; set; }

    public static void CreateSchema()
    {
        using var context = new LibraryContext();
        context.Database.ExecuteSqlCommand(
            "CREATE TABLE Authors (ID uniqueidentifier PRIMARY KEY, IsArchived bit, Name nvarchar);" +
            "CREATE TABLE Books (ID uniqueidentifier PRIMARY KEY, IsArchived bit, Title nvarchar, AuthorID uniqueidentifier);");
    }
}
