// Stand-in for the FormsToolkit package, which the package registry does not serve: the messaging
// members the app calls, delivered through Xamarin.Forms' MessagingCenter.
using System;
using Xamarin.Forms;

namespace FormsToolkit
{
    public interface IMessagingService
    {
        void Subscribe(string message, Action<IMessagingService> callback);
        void Subscribe<TArgs>(string message, Action<IMessagingService, TArgs> callback);
        void Unsubscribe(string message);
        void Unsubscribe<TArgs>(string message);
        void SendMessage(string message);
        void SendMessage<TArgs>(string message, TArgs args);
    }

    public class MessagingService : IMessagingService
    {
        public static IMessagingService Current { get; } = new MessagingService();

        public void Subscribe(string message, Action<IMessagingService> callback) =>
            MessagingCenter.Subscribe(this, message, callback);

        public void Subscribe<TArgs>(string message, Action<IMessagingService, TArgs> callback) =>
            MessagingCenter.Subscribe(this, message, callback);

        public void Unsubscribe(string message) => MessagingCenter.Unsubscribe<IMessagingService>(this, message);

        public void Unsubscribe<TArgs>(string message) => MessagingCenter.Unsubscribe<IMessagingService, TArgs>(this, message);

        public void SendMessage(string message) => MessagingCenter.Send<IMessagingService>(this, message);

        public void SendMessage<TArgs>(string message, TArgs args) => MessagingCenter.Send<IMessagingService, TArgs>(this, message, args);
    }

    public class MessagingServiceAlert
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Cancel { get; set; }
    }

    public class MessagingServiceChoice
    {
        public string Title { get; set; }
        public string[] Items { get; set; }
        public Action<string> OnCompleted { get; set; }
    }
}
