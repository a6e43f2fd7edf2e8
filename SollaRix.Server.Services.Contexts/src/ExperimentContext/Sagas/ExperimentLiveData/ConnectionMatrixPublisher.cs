/*
 * Turns a stream of measurement records into a live view of how the connection matrix wires
 * electrodes 1, 2 and R during a composer step. StartAsync subscribes once to the records,
 * debounces them, finds the columns of the p/g, type, con, step and cycle fields for each record's
 * field list, and converts their values into a ConnectionMatrixLiveData. Column positions are
 * cached per field list id, so the field list reader is queried once per id. Only states that
 * differ from the last pushed one reach the BehaviorSubject, which subscribers read through
 * DataObservable.
 */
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
        /// <summary>
        /// Guid.Empty until StartAsync copies the ids passed to it; the pipeline itself reads none
        /// of these three.
        /// </summary>
        public Guid ExperimentId { get; private set; }
        public Guid ExperimentCellId { get; private set; }
        public Guid ComposerId { get; private set; }
        /// <summary>
        /// Null until StartAsync assigns it, so callers must start the publisher before subscribing
        /// to it.
        /// </summary>
        public IObservable<ConnectionMatrixLiveData> DataObservable { get; private set; }

        private readonly IReadModelReader<FieldList> _fieldListReader;

        /// <summary>
        /// The last state that passed the change filter; null until the first one does, and then
        /// compared with each new state by HasChanged.
        /// </summary>
        private ConnectionMatrixLiveData _lastData;

        /// <summary>
        /// Holds the record subscription made in StartAsync; disposing it stops further states from
        /// reaching the subject.
        /// </summary>
        private readonly CompositeDisposable _disposable = new();
        /// <summary>
        /// Column positions per field list id, filled by ResolveIndex, which also stores the result
        /// for ids that have no usable field list.
        /// </summary>
        private readonly Dictionary<Guid, LiveDataElectrodeIndex> _indexDict = new();
        /// <summary>
        /// Seeded with an Off state with step and cycle 0, so a subscriber receives that state
        /// before any record has been converted.
        /// </summary>
        private readonly BehaviorSubject<ConnectionMatrixLiveData> _subject = new(new ConnectionMatrixLiveData(ComposerStepModeEnum.Off, ComposerStepTypeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, 0, 0));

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

            // Throttle passes a record on only after one second without a newer one, so while
            // records keep arriving faster than that, nothing is converted until a pause occurs.
            recordObservable
                .Throttle(TimeSpan.FromSeconds(1))
                .Select(item => new
                {
                    index = ResolveIndex(item.FieldListId),
                    record = item
                })
                .Where(item => item.index.IsValid)
                .Select(item =>
                {
                    // The text fields go through ToString so the string mappings below can match
                    // them, while step and cycle must be IntegerMeasurementValue; a failed cast or
                    // a column outside Values makes the selector throw, which ends the pipeline
                    // through the error handler below.
                    string conValue = item.record.Values[item.index.MatrixIndex].ToString();
                    string stepType = item.record.Values[item.index.StepTypeIndex].ToString();
                    // Example: p/g "-" with type "OCV" gives Potentiostat and OpenCircuitVoltage,
                    // and all three electrode mappings then return Off because the type is OCV.
                    ComposerStepTypeEnum step = ToStep(stepType);
                    ComposerStepModeEnum mode = ToMode(item.record.Values[item.index.StepModeIndex].ToString(), stepType);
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
                    // Updated before the state is emitted, so the next record is compared with the
                    // state just published.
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
                        // An error terminates the subject, so DataObservable subscribers receive
                        // the error and no further states.
                        _subject.OnError(exception);
                    },
                    () =>
                    {
                        // On completion a final inactive state is pushed before completing, so
                        // subscribers always see the wiring end as Off.
                        _subject.OnNext(new ConnectionMatrixLiveData(ComposerStepModeEnum.Off, ComposerStepTypeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, 0, 0));
                        _subject.OnCompleted();
                    })
                .DisposeWith(_disposable);

            // Replay(1).RefCount() shares one subscription to the subject and hands the latest
            // state to every subscriber, also to one that joins while the subscription is shared.
            DataObservable = _subject.Replay(1).RefCount();

            // The subscription is made synchronously, so the returned task is already complete.
            return Task.CompletedTask;
        }

        private int ResolveIndexForField(FieldList fieldList, string name)
        {
            // Returns the position of the first field whose name matches exactly. When none
            // matches, FirstOrDefault on the empty list gives 0, so a missing name maps to column
            // 0: for fields time, p/g, type, looking up "type" gives 2 and "con" gives 0.
            return fieldList.Fields
                .Select((s, index) => new
                {
                    index,
                    s
                })
                .Where(x => x.s.Name == name)
                .Select(x => x.index).ToList().FirstOrDefault();
        }

        private LiveDataElectrodeIndex ResolveIndex(Guid fieldListId)
        {
            LiveDataElectrodeIndex liveDataElectrodeIndex;
            // A cached entry is returned as is, including one built for an id without a usable
            // field list.
            if (_indexDict.TryGetValue(fieldListId, out liveDataElectrodeIndex))
            {
                return liveDataElectrodeIndex;
            }
            // Only a field list with this response id that allows connection matrix publishing is
            // used; otherwise a default index is built, and the IsValid filter in StartAsync
            // decides whether records for this id get through.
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
            // Add cannot meet an existing key on this path, because TryGetValue above has already
            // returned for any cached id.
            _indexDict.Add(fieldListId, liveDataElectrodeIndex);
            return liveDataElectrodeIndex;
        }

        /// <summary>
        /// Maps the con value, which arrives in the parameter named mode, to the role of electrode
        /// 1. In galvanostat mode 1vs2 makes it working and Rvs1 counter; in potentiostat mode an
        /// OCV step turns it Off and Rvs1 combines counter and reference. Values are trimmed and
        /// matched case-sensitively, and any other step mode or value gives Off.
        /// </summary>
        private ElectrodeModeEnum GetElectrode1(ComposerStepModeEnum stepMode, string? stepType, string? mode)
        {
            mode = mode?.Trim();
            stepType = stepType?.Trim();
            return stepMode switch
            {
                ComposerStepModeEnum.Galvanostat => mode switch
                {
                    "1vs2" => ElectrodeModeEnum.WorkingElectrodeOn,
                    "Rvs1" => ElectrodeModeEnum.CounterElectrodeOn,
                    "Rvs2" => ElectrodeModeEnum.Off,
                    _ => ElectrodeModeEnum.Off
                },
                ComposerStepModeEnum.Potentiostat => stepType == "OCV"
                                    ? ElectrodeModeEnum.Off
                                    : mode switch
                                    {
                                        "1vs2" => ElectrodeModeEnum.WorkingElectrodeOn,
                                        "1vsR" => ElectrodeModeEnum.WorkingElectrodeOn,
                                        "2vsR" => ElectrodeModeEnum.CounterElectrodeOn,
                                        "Rvs1" => ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOn,
                                        "Rvs2" => ElectrodeModeEnum.Off,
                                        _ => ElectrodeModeEnum.Off,
                                    },
                _ => ElectrodeModeEnum.Off,
            };
        }

        /// <summary>
        /// Read together with the other two mappings for the same con value: potentiostat 1vsR
        /// gives electrode 1 working, electrode 2 counter and R reference, and galvanostat Rvs2
        /// gives electrode 1 Off, electrode 2 counter and R working.
        /// </summary>
        private ElectrodeModeEnum GetElectrode2(ComposerStepModeEnum stepMode, string? stepType, string? mode)
        {
            mode = mode?.Trim();
            stepType = stepType?.Trim();
            return stepMode switch
            {
                ComposerStepModeEnum.Galvanostat => mode switch
                {
                    "1vs2" => ElectrodeModeEnum.CounterElectrodeOn,
                    "Rvs1" => ElectrodeModeEnum.Off,
                    "Rvs2" => ElectrodeModeEnum.CounterElectrodeOn,
                    _ => ElectrodeModeEnum.Off
                },
                ComposerStepModeEnum.Potentiostat => stepType == "OCV"
                                    ? ElectrodeModeEnum.Off
                                    : mode switch
                                    {
                                        "1vs2" => ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOn,
                                        "1vsR" => ElectrodeModeEnum.CounterElectrodeOn,
                                        "2vsR" => ElectrodeModeEnum.WorkingElectrodeOn,
                                        "Rvs1" => ElectrodeModeEnum.Off,
                                        "Rvs2" => ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOn,
                                        _ => ElectrodeModeEnum.Off,
                                    },
                _ => ElectrodeModeEnum.Off,
            };
        }

        /// <summary>
        /// Electrode R is Off for 1vs2 in both step modes and working for Rvs1 and Rvs2 in both,
        /// except during an OCV step in potentiostat mode, when it is Off.
        /// </summary>
        private ElectrodeModeEnum GetElectrodeR(ComposerStepModeEnum stepMode, string? stepType, string? mode)
        {
            mode = mode?.Trim();
            stepType = stepType?.Trim();
            return stepMode switch
            {
                ComposerStepModeEnum.Galvanostat => mode switch
                {
                    "1vs2" => ElectrodeModeEnum.Off,
                    "Rvs1" => ElectrodeModeEnum.WorkingElectrodeOn,
                    "Rvs2" => ElectrodeModeEnum.WorkingElectrodeOn,
                    _ => ElectrodeModeEnum.Off
                },
                ComposerStepModeEnum.Potentiostat => stepType == "OCV"
                                    ? ElectrodeModeEnum.Off
                                    : mode switch
                                    {
                                        "1vs2" => ElectrodeModeEnum.Off,
                                        "1vsR" => ElectrodeModeEnum.ReferenceElectrodeOn,
                                        "2vsR" => ElectrodeModeEnum.ReferenceElectrodeOn,
                                        "Rvs1" => ElectrodeModeEnum.WorkingElectrodeOn,
                                        "Rvs2" => ElectrodeModeEnum.WorkingElectrodeOn,
                                        _ => ElectrodeModeEnum.Off,
                                    },
                _ => ElectrodeModeEnum.Off,
            };
        }

        /// <summary>
        /// g and p select galvanostat and potentiostat; "-" counts as potentiostat only for an OCV
        /// step, which the electrode mappings then render all Off. A null step mode stays null
        /// after the conditional trim and falls through to Off.
        /// </summary>
        private ComposerStepModeEnum ToMode(string stepMode, string? stepType)
        {
            stepMode = stepMode?.Trim();
            stepType = stepType?.Trim();

            return stepMode switch
            {
                "g" => ComposerStepModeEnum.Galvanostat,
                "p" => ComposerStepModeEnum.Potentiostat,
                "-" => stepType == "OCV" ? ComposerStepModeEnum.Potentiostat : ComposerStepModeEnum.Off,
                _ => ComposerStepModeEnum.Off
            };
        }

        /// <summary>
        /// Step types are matched case-sensitively after trimming; anything unlisted becomes
        /// Off.
        /// </summary>
        private ComposerStepTypeEnum ToStep(string stepType)
        {
            // A null step type stays null after the conditional trim and falls through to Off.
            stepType = stepType?.Trim();

            return stepType switch
            {
                "OCV" => ComposerStepTypeEnum.OpenCircuitVoltage,
                "CC" => ComposerStepTypeEnum.ConstantCurrent,
                "CV" => ComposerStepTypeEnum.ConstantVoltage,
                "VS" => ComposerStepTypeEnum.VoltageScan,
                "PEIS" => ComposerStepTypeEnum.PotentiostaticElectricalImpedanceSpectroscopy,
                "GEIS" => ComposerStepTypeEnum.GalvanostaticElectricalImpedanceSpectroscopy,
                _ => ComposerStepTypeEnum.Off,
            };
        }
    }
}
