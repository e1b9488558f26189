using System;
using System.Drawing;
using FlashGrow20.Data;

namespace FlashGrow20.CommonTools
{
    public interface IObserver<T>
    {
        void Notify(T item);
    }

    public interface ISubject<T>
    {
        void RegisterObserver(IObserver<T> obs);
        void UnregisterObserver(IObserver<T> obs);
        void NotifyObservers(T item);
    }

    /// <summary>
    /// The kind of a stored image; its integer is what the images table keeps.
    /// </summary>
    public enum imageType { captured, processed, automaticProcess }

    public interface IImageHandler
    {
        string SaveImage(string imageName, Bitmap image, imageType type);
        Bitmap ReadImage(string imageIdentifier);
        void ArchiveAndPurge(IStorage storage, string[] archiveImageFileNames, DateTime archiveDate);
    }
}
