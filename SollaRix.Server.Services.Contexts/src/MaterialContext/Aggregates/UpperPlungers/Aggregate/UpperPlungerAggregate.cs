/*
 * Models an upper plunger as an event-sourced aggregate, where commands are turned into events and
 * stored events rebuild the aggregate. One public constructor replays an event history. The other
 * validates a CreateUpperPlunger command and, if it is valid, records an UpperPlungerCreated
 * event. Both chain to the private constructor, which registers the delete hydrator and the change
 * and delete processors before any event is handled. Create and change fill a missing picture with
 * a built-in default, and the only state this class changes is the deleted flag, set when a delete
 * event is applied.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Events;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Aggregate
{
    public class UpperPlungerAggregate : AggregateBase
    {
        /// <summary>
        /// Fallback picture for create and change. It is substituted when the command's
        /// Base64Picture is null, empty or whitespace, and this class never checks or alters it.
        /// </summary>
        private const string Base64DefaultPicture = "iVBORw0KGgoAAAANSUhEUgAAAJYAAACWCAYAAAA8AXHiAAAACXBIWXMAAAsSAAALEgHS3X78AAAN50lEQVR4Ae1dS44aSRBNt7xEas+aRbdP0IzE3swJzJzA+ATGJzB9AtMnGDjB4BMY9khuTjBdC9bTSOx7lMxLKGioT2REfqrqSQjLaqAq41VEZERkxJuXlxdVRyzX245S6p1SqofbN++3SqmbkkuSKKWe8O956v2522491nF9a0EskKgD8mjifHB8CQsQT5PtsQ5kqySxluvtLUjUx/t1AJeVxgYkm+n3brv1VPyjcaAyxAKZNJEGSqm7AC6pDFYg2aQqJIuaWMv19h2IFCOZLkGTbAKSPYd5ifmIkljL9bYHMn0K4HIkMQXB5v4ugYaoiLVcbzWZhhXSTkWhtdi4225N4rjcSIgFQo0IYYCqQYc1RjEQLGhiNYS6iOAJFiSx4EONPMSbYsMCBAvOBwuKWNjljWvglHNDO/nDkHaRVwFcww7L9XaI6HRDqvLQa/aENQwC3jUWApuTwMxeOveXB0puURLaPA58B1q9EgvO+dhTykWnVR6RWnnC65FqTmDGOyCaSSl1PN7b0Kdz74VYEIK+6Y8OfzYBieYu83OpvKV5udRuP6C9nPtezomFSoOZowU2ObhZKBUFuP8+Xi4CvfqB6ru+f6fEcmT6klRCN+jyFJDM5Dol18S5aXRGrOV6qwn1RfAnFiBTNGmPNPDQDYQ3MQ/ddsvJzlGcWA5iU9Emas/BQYLdScxLlFgg1VzIl5gi6ly5Ijl1cPpHQgTTvmdPklxixBIk1QJPXC1qyeGHjQVMpCi5RIglRKoEW+dKmLyygImcMO+mxcjFTiwhUt13260R4/dFi+V6q9fhG+P1i5CLlVgCpFpBS9XyCNUlwDxOmNeZlVxsxBIgVaOlcsCsvVjJxVndMGYilQ7m/dGQKh9Yoz+wZra4gwxZwKKxGIOf4tvgokidlDZJ5Ut4RjL7yVfog9lasARRrYmFiPFfthfis1gNJDLVCB1LAelwiEl0O9vBMgeiP9tmMKyIBYHMGfJczlINBqk8XV8wIb5J5S2dkIzJemxgOcibJjKx8IQ8MgjF+ukoitQB16GH4rwEkfSZtFZmsiL6ejvUa7Vx3jmCdU5IpQmFHZT2gb57qvi8gbDFS4ixpp8tv+YGMiaBpLGYnghXpBpBQ4XWGEQ8k+BTTqWJheToo6WgxEmFFAhXCEQSolWeDOTawCSW2vFSTOHEklQPDkiltdTPSI7if4R57BX429LAWj9YfMU1xSSW0ljwDb6X/ZEUpt12a2Dx+UzAOZ9FfNBVLNuwXG8nlqGIr912q3AAtTCxILQnC2216rZbHeJnc+G4ll4SIqaRIYiqTeJt0esqYwptatU3qR6f7EjF06rQ40GbxjmIwAYQomeR/rkuk/IpRCzYfxs12hd0TrmCtCHhTpBcfYuv+FTUFyyqsWzs/r3UlrqipDKQIpder3uLryjEhVwfy3K7KuZXMYU9YoBIYn653j5a+Fu54aIiGstGW4nsAFO7v6qTSnGXs6RgI5tcTmQSC9qK6hDfC1Z+clZPxoBPkAUbIBuqSbzJu55MU7hcb5+IxEq67VZWDRMZDLG0WEGKgOdBSsYXNZaltpIygR1L0xwzSm33S4Aqq0ytlWUKqRn4hWBi1TadFDs+cqd+IKsF8eMXOXKWWLh4qg8jUhKyXG9ddWcJHRIamyqzu0tEf3vhA1T1OBV02MXSQRlYnEzzUqiDNw3WbMuYKfigXQLOddbftVxvp8Qg+CC1Nnu8ct6xlf+XeI3vpQ4ULNfbuaPk8gLN+mdF/hjxNNMpxlVKib2UG/fxD/Hjv53G2c6ZQhttJXlKRdppX+HYWa8oqdT/T7s+nTPCDume6ShWHtg3R5DdlOt6OIklWmMFJ5N643nQD0XHdtOBkhdtHldC12lwjR0yN6gyzCYW1CHFZ5DcCe6BWq6vzF/7mbNGDBqsI/gQGLBXi1jsEO/AnT1ONVaQ2ioNFJv9jppxW4iVSIOs1G18EUiVIVHX46hq4pRYlJKKjev2jNgRdSwF5+Iwx0DQ52KtejDAmlCu+Ugp7YllYQa99PzUuxDtaBPzXeJ19+rgEEv9juQOmXLNR+YwrbGoqlUizVAYhMYYU8enrgvvMAMC9WHYcyhNLIoZXIXQAxRO520B07iSPMxxAdH19oKrQdnZ7jlkq7GCeRoLmMZEsu7+EiKe60yR7bHGQkyEktwNTs3DNP558sQlknX3WZA6L+gAFNnu42tGY1GCbUmoLRx15ByxpPeIpt96vFabwwvegPWihHSOiEV5qoLvXoxgpbfrTOURJeAidURZux2XbDRWLdtiFwVIJVmX70IDU2S8CzkYYlHiVw2xLgC1YzanYIrAxW6cIuNdfO2KmMzcVHXUiA20lkJ5z98OKl1d5GafKCZXc+qKmBpo+q6nAEJNUM/kqiGJK4tBkfW7t1V13F1AeJBSFlwGpikFlr1Lpcl5qLUZhPsw9Dhx32V+liRrqsaqJbEQ7Bx57r+1iYBYZI1VKx8LJm8SSEO3seMMAknWVzlTF84i4vxXaaDtpEunPAuJ62oSoqxv3xJOlnBUbgYPgQlbHBBrgpuDpCRPbijNbSvvX+HouNTIYSq+ekxPlZY51ceqLBhnA3FiWqaxbAjgHCsXPQIl1YOH4kRrNBoLwM4vNK3gbM4QNxpiHRBSJ5sNHPUY6+V3oJjCyoUasAMMZeiA6TkaLakUkVgi59k8w+msxAw82M4JDAW1N4XoruMr52cgPgnMNWpPLM816dqXGsUWSiiCJtzg4UgY8IDZNJUjlSJqLJFuyB7h+n4WMHsxZTBKr9FbSh6o7I8EDle7wQRT+mPc7ZXOJ19R8kDc811qgCl6tEdHKqKsn6jOe6cpTy4M0eGfDkDqHHhlc3asQS6izPOdgCLrOXVX2BArH4njdklSIMmaqrFibXThElEmj8+AdIrripj789HMPzZUhVgUWT9fEfNS16ddchscowonxSHj0hUfmlPGx6I0iW3MYfVBkfGOS4ZYpLNjNV7wuoB85tQQq84OvEQvdsn+7i5Bbr9giEXxs26Exm64hoSTHb3jDtlS0nc7Lu0i7xgrtiE4av3YT0XrmnKMrx0wxOd2fd0rUldFHSZxIBagF+Mj4cejH6ULIjQpqmNQiLVfw3TknZIgvauIOWyQAmRKOay751CaWNQnNvZcWIPXoMr0tcZCQM9qGkGDyoBCrKNmcKdJaMpuJnNMfoO4AFlSzlceceeUWNRCtIZY1QFVlkfcOSKWhTn8EPFojwYAZEgp1X7VE/VcBalWad8JX352TH4sgAmwjmPF2msBYJuw++bl5eXoP1Dj/C/xB97HltXHU8o5QUIHmvuxBUlRyfAP8eO/nTaEe1VBij+gDsqOMVhKdVYvQX9XjD4nVXbTc10GL5UmU9X5pwgDphLH630f2S8FyIx6zWe5cpZYUOMUJ14F2GOqQT6oMltdMvlZhymoP9bsECOCxU5QZXHkIrGwu6F2SK5KvXcdQJVVkrUDzjv+RXXobtAfvUHAgIyoLRMy5fsq3HAK1CpRf/z30JuILdfb7AUgottuvXFx/VTAYf9F/LjWVpkxvyIHVm00T2MSw4WNbHI5kUss2FFqDfddYxLDA2RCHY6wKJJdKHrE3oYc35pdYjiALL5ZXFAhLhQiFmIV1Gi8xqxpfeQfkIFNK6Vp0VRVmaYgQ4uR/DrNMW/I5Q9Y+7lF+mpTprt0YWIhH2RjEu+aqLxXjC2HTo3KTB4r1cYIjVhtDmPqXGJDLsfAmtvkLxdlm/BS+mMNLEyixpemlNkdsNZfLH5wQ6nWKE0s1FvZNhT7qyGXPJimmQ0pNXakjn6IY/ygfDaFhlyCYCLVD2pFrM0AgQHDGN+GXAJgIlViU7BIJhZ2CH1Lf0uBXD4depv4nMvvLASspS2pTHk1edKb1cgTJJg5Grhqh37iKc41YXg40tDf5TxHqtdOr6Glo24wtC0eyK1uKAI8JRw3ZGb1OZ+JGPMpnVTwk2M4+gNHt2cWYqn/b27CVOsd5SkXX2A+ZcQ27IBz+tfQok4+Db1AP5uqiHxgjX4ykWrFORCUTWMpfpWscLODKkwc5QSK9CbM68zqgrDOK8SF9Zg0l8LC/Wq01wFYi18hk0pxaywDAc2lqjjetgzgS02Yx/qJbZZEiKXkyKWQBLfeDscCmL2xwFxF0R24GLGULLkUApujKkyAOAf0UhgJnaoWD+uIEksdyGVbtpGFaYU6FRuTNxBer6F0rFCcWAaMQdRLWIBgUZ4MQoB2IDxKmCX4WQTOiKUOizdm7u5yCpNSmURwprEDMnF3vDnFBlrK2UPnlFjqsJgzR0PLV/itWSgkw/338ZLwPU+RIJPh9P6dE0sd/K4JYWCBDRJsJHYvV04/nPBe6uXigTL4gRCN89yrF2IZODKNl7DBuJY5RpXo1yNVCHhYOkhkGzJ1PN6bU9N3Cq/EUocneiLstJZFcmbUnibcubKeW8daKA8LaCmvYRjvxDJYrrdDxG18POFVwAZxvSBOQQVDLOUm5lVVOIlNlUFQxDJAkHAUmHkMEQtoqeCCw0ESywDOvU1zsKoiAaGCDQYHTSyDhmB7BE8ogyiIZQCCDR0FFkOCDvSOY0pXRUUsAweJ2lAQbYI9SmIZYBdpcm1V0WKrVK4zmF1eWURNrDQQaO1HSjJDpllV6ssqQ6w0Uvm5Pt5DC7pukEqaucxbukQliXUKVBR0QLJbD/GxBVJEc+QjK19WXQtinQPI9g5kU6l3Su4vnVs0jrZ+f67l0TWl1H9BJzccicdKnQAAAABJRU5ErkJggg==";

        /// <summary>
        /// Shared setup chained by both public constructors, so the registrations exist before
        /// events are replayed or added. Because it is private, no instance can be built without
        /// going through one of those constructors.
        /// </summary>
        private UpperPlungerAggregate(ILogger logger) : base(logger)
        {
            // This is the only hydrator here. UpperPlungerCreated and UpperPlungerChanged have
            // none, and the class keeps no fields from them, so replaying changes state here only
            // through Handle.
            RegisterHydrator<UpperPlungerDeleted>(Handle);

            RegisterProcessor<ChangeUpperPlunger>(Process);
            RegisterProcessor<DeleteUpperPlunger>(Process);
        }

        /// <summary>
        /// Rebuilds an existing plunger from its event history. No command validation runs on this
        /// path.
        /// </summary>
        public UpperPlungerAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger)
        {
            HydrateWith(events);
        }

        public UpperPlungerAggregate(CreateUpperPlunger command, ILogger logger) : this(logger)
        {
            // Validation must run before the event is built. If it fails, the constructor returns
            // early and records no event.
            AddCommandValidations(command);
            if (!IsValid)
            {
                return;
            }

            // The four payload fields are assigned explicitly below, after ToEvent builds the
            // event from the command.
            var @event = ToEvent<UpperPlungerCreated>(command);

            @event.MaterialTypeId = command.MaterialTypeId;
            // For example, a Base64Picture of "" or "   " yields Base64DefaultPicture. Any other
            // string is copied as is, with no format check here.
            @event.Base64Picture = string.IsNullOrWhiteSpace(command.Base64Picture) ? Base64DefaultPicture : command.Base64Picture;
            @event.Description = command.Description;
            @event.Matchcode = command.Matchcode;

            AddEvent(@event);
        }

        /// <summary>
        /// Snapshots are not used: each read returns a new NoSnaphot, and any assignment throws
        /// NotSupportedException.
        /// </summary>
        public override ISnapshot Snapshot
        {
            get => new NoSnaphot();
            protected set => throw new NotSupportedException();
        }

        /// <summary>
        /// Turns a change command into an UpperPlungerChanged event with all four fields taken from
        /// the command, so a null Description or Matchcode is passed on as null.
        /// </summary>
        private void Process(ChangeUpperPlunger command)
        {
            var @event = ToEvent<UpperPlungerChanged>(command);

            // Uses the same picture fallback as creation, so a whitespace-only picture again
            // becomes the default.
            @event.Base64Picture = string.IsNullOrWhiteSpace(command.Base64Picture) ? Base64DefaultPicture : command.Base64Picture;
            @event.Description = command.Description;
            @event.Matchcode = command.Matchcode;
            @event.MaterialTypeId = command.MaterialTypeId;

            AddEvent(@event);
        }

        /// <summary>
        /// The delete event carries nothing beyond what ToEvent takes from the command.
        /// </summary>
        private void Process(DeleteUpperPlunger command)
        {
            AddEvent(ToEvent<UpperPlungerDeleted>(command));
        }

        /// <summary>
        /// Sets IsDeleted when an UpperPlungerDeleted event is applied. Nothing in this class
        /// resets the flag, so once it is set it stays true for the life of the instance.
        /// </summary>
        private void Handle(UpperPlungerDeleted @event)
        {
            IsDeleted = true;
        }
    }
}
