using System.Text.Json;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Tools.CreateTools;
using SollaRix.Server.Utils.Common.Json;

namespace SollaRix.Server.Tools;

/// <summary>
/// Reads the commands of one type from the JSON files of a folder (the import folder); a missing
/// folder gives none.
/// </summary>
public class CreateReaderFromFileSystem<T> : ICreateReader<T> where T : ICommand
{
    private readonly string _folder;

    public CreateReaderFromFileSystem(string folder)
    {
        _folder = folder;
    }

    public IList<T> Read()
    {
        if (!Directory.Exists(_folder))
            return new List<T>();

        return Directory.GetFiles(_folder, "*.json")
            .OrderBy(file => file)
            .Select(file => JsonSerializer.Deserialize<T>(File.ReadAllText(file), JsonOptionsProvider.Options)!)
            .ToList();
    }
}
