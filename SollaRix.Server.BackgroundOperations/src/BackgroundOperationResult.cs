/*
 * Models the outcome of a background operation as a polymorphic JSON type: the "_t" property holds
 * "success", "fail", "entity" or "download" to select the subclass when serializing and
 * deserializing. Static factories build each kind, and every kind carries an optional ErrorReason,
 * so even a success can carry messages.
 */
using System.Text.Json.Serialization;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;

namespace SollaRix.Server.BackgroundOperations;

[JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
[JsonDerivedType(typeof(SuccessBackgroundOperationResult), "success")]
[JsonDerivedType(typeof(FailBackgroundOperationResult), "fail")]
[JsonDerivedType(typeof(EntityBackgroundOperationResult), "entity")]
[JsonDerivedType(typeof(DownloadBackgroundOperationResult), "download")]
public abstract class BackgroundOperationResult
{
    public static BackgroundOperationResult SimpleFrom(Result<bool> result)
    {
        // Only HasError picks the result type; ErrorReason is copied in both branches, so a
        // successful result keeps whatever reason the source result held.
        if (result.HasError)
            return new FailBackgroundOperationResult
            {
                ErrorReason = result.ErrorReason
            };

        return new SuccessBackgroundOperationResult
        {
            ErrorReason = result.ErrorReason
        };
    }

    /// <summary>
    /// A reason with zero messages counts as no error, e.g. Fail(new Reason(empty array)) gives
    /// HasError false.
    /// </summary>
    public bool HasError => ErrorReason is not null && ErrorReason.Messages.Length != 0;

    public Reason? ErrorReason { get; init; }

    public static SuccessBackgroundOperationResult Success() => new();

    public static EntityBackgroundOperationResult Entity(Guid id) => new()
    {
        EntityId = id
    };

    public static FailBackgroundOperationResult Fail(Reason reason) => new()
    {
        ErrorReason = reason
    };

    public static FailBackgroundOperationResult Fail(string message) => new()
    {
        ErrorReason = new Reason(new[]
            {
                ReasonMessage.CreateCustomReason(
                    message,
                    null)
            })
    };


    public static DownloadBackgroundOperationResult Download(
        string fileName,
        string filePath,
        long fileSize) => new()
    {
        FileName = fileName,
        FilePath = filePath,
        FileSize = fileSize
    };
}
