using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.FieldLists;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData.Data;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract;

using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentLiveData
{
    public class ConnectionMatrixPublisher : IPublisher<ConnectionMatrixLiveData>
    {
        public Guid ExperimentId { get; private set; }
        public Guid ExperimentCellId { get; private set; }
        public Guid ComposerId { get; private set; }
        public IObservable<ConnectionMatrixLiveData> DataObservable { get; private set; }

        private readonly IReadModelReader<FieldList> _fieldListReader;

        private ConnectionMatrixLiveData _lastData;

        private readonly CompositeDisposable _disposable = new();
        private readonly Dictionary<Guid, LiveDataElectrodeIndex> _indexDict = new();
        /// <summary>
        /// Seeded with an all-inactive state with step and cycle numbers 0, so a subscriber gets a
        /// value before any record arrives.
        /// </summary>
        private readonly BehaviorSubject<ConnectionMatrixLiveData> _subject = new(new ConnectionMatrixLiveData(ComposerStepModeEnum.NotActive, ComposerStepTypeEnum.NotActive, ElectrodeModeEnum.NotActive, ElectrodeModeEnum.NotActive, ElectrodeModeEnum.NotActive, 0, 0));

        public ConnectionMatrixPublisher(IReadModelReader<FieldList> fieldListReader)
        {
            _fieldListReader = fieldListReader;
        }

        public void Dispose()
        {
            _disposable.Dispose();
        }

        public Task StartAsync(
            Guid experimentId,
            Guid experimentCellId,
            Guid composerId,
            IObservable<LiveDataPublishRecord> recordObservable)
        {
            ExperimentId = experimentId;
            ExperimentCellId = experimentCellId;
            ComposerId = composerId;

            // Throttle passes on a record only after one second with no newer record, so while
            // records keep arriving faster than that, nothing is emitted until they pause or the
            // source completes.
            _ = recordObservable
                .Throttle(TimeSpan.FromSeconds(1))
                .Select(item => new
                {
                    index = ResolveIndex(item.FieldListId),
                    record = item
                })
                .Where(item => item.index.IsValid)
                .Select(item =>
                {
                    string conValue = item.record.Values[item.index.MatrixIndex].ToString();
                    string stepType = item.record.Values[item.index.StepTypeIndex].ToString();
                    ComposerStepTypeEnum step = ToStep(stepType);
                    ComposerStepModeEnum mode = ToMode(item.record.Values[item.index.StepModeIndex].ToString(), stepType);
                    // The step and cycle fields are cast to IntegerMeasurementValue, so any other
                    // value type there makes the cast throw and ends the stream through the error
                    // handler.
                    int stepNumber = ((SollaRix.Server.Contract.Infrastructure.Streams.Events.Values.IntegerMeasurementValue)item.record.Values[item.index.StepNumberIndex]).Value;
                    int cycleNumber = ((SollaRix.Server.Contract.Infrastructure.Streams.Events.Values.IntegerMeasurementValue)item.record.Values[item.index.CycleNumberIndex]).Value;

                    return new
                    {
                        data = new ConnectionMatrixLiveData(
                            mode,
                            step,
                            GetElectrode1(mode, stepType, conValue),
                            GetElectrode2(mode, stepType, conValue),
                            GetElectrodeR(mode, stepType, conValue),
                            stepNumber,
                            cycleNumber),
                        record = item.record
                    };
                })
                .Where(item => item.data.HasChanged(_lastData))
                .Do(item =>
                {
                    _lastData = item.data;
                })
                .Select(item =>
                {
                    return item.data;
                })
                .Subscribe(
                    item =>
                    {
                        _subject.OnNext(item);
                    },
                    exception =>
                    {
                        _subject.OnError(exception);
                    },
                    () =>
                    {
                        // On completion a final inactive state is pushed before completing, so
                        // subscribers always see the wiring end as NotActive.
                        _subject.OnNext(new ConnectionMatrixLiveData(ComposerStepModeEnum.NotActive, ComposerStepTypeEnum.NotActive, ElectrodeModeEnum.NotActive, ElectrodeModeEnum.NotActive, ElectrodeModeEnum.NotActive, 0, 0));
                        _subject.OnCompleted();
                    })
                .DisposeWith(_disposable);

            // Publish().RefCount() shares one subscription to the subject; because the subject is
            // a BehaviorSubject, the latest state is delivered when that shared subscription is
            // made.
            DataObservable = _subject.Publish().RefCount();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns the position of the first field with this exact name; a missing name yields 0
        /// from FirstOrDefault, indistinguishable from a real match at position 0.
        /// </summary>
        private int ResolveIndexForField(FieldList fieldList, string name)
        {
            return fieldList.Fields
                .Select((s, index) => new
                {
                    index,
                    s
                })
                .Where(x => x.s.Name == name)
                .Select(x => x.index).ToList().FirstOrDefault();
        }

        /// <summary>
        /// Caches one index per field list id, including the invalid result for lists that are
        /// absent or not publishable, so the read model is queried only once per id.
        /// </summary>
        private LiveDataElectrodeIndex ResolveIndex(Guid fieldListId)
        {
            LiveDataElectrodeIndex liveDataElectrodeIndex;
            if (_indexDict.TryGetValue(fieldListId, out liveDataElectrodeIndex))
            {
                return liveDataElectrodeIndex;
            }
            FieldList? fieldList =
            _fieldListReader.Get()
            .FirstOrDefault(item => item.ResponseId == fieldListId && item.CanPublishLiveConnectionMatrixData);

            if (fieldList is null)
            {
                liveDataElectrodeIndex = new LiveDataElectrodeIndex();
            }
            else
            {
                liveDataElectrodeIndex = new LiveDataElectrodeIndex
                {
                    StepModeIndex = ResolveIndexForField(fieldList, "p/g"),
                    StepTypeIndex = ResolveIndexForField(fieldList, "type"),
                    MatrixIndex = ResolveIndexForField(fieldList, "con"),
                    StepNumberIndex = ResolveIndexForField(fieldList, "step"),
                    CycleNumberIndex = ResolveIndexForField(fieldList, "cycle"),
                    FieldList = fieldList

                };
            }
            // Add is safe here only because the cache lookup above returned early for known ids
            // and the pipeline handles one record at a time.
            _indexDict.Add(fieldListId, liveDataElectrodeIndex);
            return liveDataElectrodeIndex;
        }

        /// <summary>
        /// The con value names the measured pair, such as "1vs2"; each of these three methods maps
        /// it to what one terminal connects to, and OCV in potentiostatic mode leaves every
        /// terminal inactive.
        /// </summary>
        private ElectrodeModeEnum GetElectrode1(ComposerStepModeEnum stepMode, string? stepType, string? mode)
        {
            mode = mode?.Trim();
            stepType = stepType?.Trim();
            return stepMode switch
            {
                ComposerStepModeEnum.Galvanic => mode switch
                {
                    "1vs2" => ElectrodeModeEnum.Electrode2,
                    "Rvs1" => ElectrodeModeEnum.Electrode1,
                    "Rvs2" => ElectrodeModeEnum.NotActive,
                    _ => ElectrodeModeEnum.NotActive
                },
                ComposerStepModeEnum.Potentiostatic => stepType == "OCV"
                                    ? ElectrodeModeEnum.NotActive
                                    : mode switch
                                    {
                                        "1vs2" => ElectrodeModeEnum.Electrode2,
                                        "1vsR" => ElectrodeModeEnum.Electrode2,
                                        "2vsR" => ElectrodeModeEnum.Electrode1,
                                        "Rvs1" => ElectrodeModeEnum.ElectrodeR,
                                        "Rvs2" => ElectrodeModeEnum.NotActive,
                                        _ => ElectrodeModeEnum.NotActive,
                                    },
                _ => ElectrodeModeEnum.NotActive,
            };
        }

        private ElectrodeModeEnum GetElectrode2(ComposerStepModeEnum stepMode, string? stepType, string? mode)
        {
            mode = mode?.Trim();
            stepType = stepType?.Trim();
            return stepMode switch
            {
                ComposerStepModeEnum.Galvanic => mode switch
                {
                    "1vs2" => ElectrodeModeEnum.Electrode1,
                    "Rvs1" => ElectrodeModeEnum.NotActive,
                    "Rvs2" => ElectrodeModeEnum.Electrode1,
                    _ => ElectrodeModeEnum.NotActive
                },
                ComposerStepModeEnum.Potentiostatic => stepType == "OCV"
                                    ? ElectrodeModeEnum.NotActive
                                    : mode switch
                                    {
                                        "1vs2" => ElectrodeModeEnum.ElectrodeR,
                                        "1vsR" => ElectrodeModeEnum.Electrode1,
                                        "2vsR" => ElectrodeModeEnum.Electrode2,
                                        "Rvs1" => ElectrodeModeEnum.NotActive,
                                        "Rvs2" => ElectrodeModeEnum.ElectrodeR,
                                        _ => ElectrodeModeEnum.NotActive,
                                    },
                _ => ElectrodeModeEnum.NotActive,
            };
        }

        private ElectrodeModeEnum GetElectrodeR(ComposerStepModeEnum stepMode, string? stepType, string? mode)
        {
            mode = mode?.Trim();
            stepType = stepType?.Trim();
            return stepMode switch
            {
                ComposerStepModeEnum.Galvanic => mode switch
                {
                    "1vs2" => ElectrodeModeEnum.NotActive,
                    "Rvs1" => ElectrodeModeEnum.Electrode2,
                    "Rvs2" => ElectrodeModeEnum.Electrode2,
                    _ => ElectrodeModeEnum.NotActive
                },
                ComposerStepModeEnum.Potentiostatic => stepType == "OCV"
                                    ? ElectrodeModeEnum.NotActive
                                    : mode switch
                                    {
                                        "1vs2" => ElectrodeModeEnum.NotActive,
                                        "1vsR" => ElectrodeModeEnum.Electrode2Sensing,
                                        "2vsR" => ElectrodeModeEnum.Electrode2Sensing,
                                        "Rvs1" => ElectrodeModeEnum.Electrode2,
                                        "Rvs2" => ElectrodeModeEnum.Electrode2,
                                        _ => ElectrodeModeEnum.NotActive,
                                    },
                _ => ElectrodeModeEnum.NotActive,
            };
        }

        /// <summary>
        /// A "-" mode with step type OCV counts as potentiostatic, which is what lets the OCV
        /// branches in the electrode mappings apply.
        /// </summary>
        private ComposerStepModeEnum ToMode(string stepMode, string? stepType)
        {
            stepMode = stepMode?.Trim();
            stepType = stepType?.Trim();

            return stepMode switch
            {
                "g" => ComposerStepModeEnum.Galvanic,
                "p" => ComposerStepModeEnum.Potentiostatic,
                "-" => stepType == "OCV" ? ComposerStepModeEnum.Potentiostatic : ComposerStepModeEnum.NotActive,
                _ => ComposerStepModeEnum.NotActive
            };
        }

        /// <summary>
        /// Step types are matched case-sensitively after trimming; anything unlisted becomes
        /// NotActive.
        /// </summary>
        private ComposerStepTypeEnum ToStep(string stepType)
        {
            stepType = stepType?.Trim();

            return stepType switch
            {
                "OCV" => ComposerStepTypeEnum.OCV,
                "CC" => ComposerStepTypeEnum.CC,
                "CV" => ComposerStepTypeEnum.CV,
                "VS" => ComposerStepTypeEnum.VS,
                "PEIS" => ComposerStepTypeEnum.PEIS,
                "GEIS" => ComposerStepTypeEnum.GEIS,
                _ => ComposerStepTypeEnum.NotActive,
            };
        }
    }
}
