/*
 * Immutable record that identifies one channel used by a script execution: its controller (type,
 * Guid and name) and the channel (Guid, name, board id and board serial number). The constructor
 * copies all seven values without checks. Deconstruct returns them in the same order, so
 * positional construction and tuple deconstruction line up. As a record, two instances are equal
 * when all seven property values are equal.
 */
using System;
using SollaRix.Server.Domain.Common.Contract.Controllers;

namespace SollaRix.Server.Domain.Measurements.Contract
{
    public record ScriptExecutionChannelReferenceDto
    {
        #region Constructor

        /// <summary>
        /// Parameters share the property names, so the this. prefix is what targets the property;
        /// without it each line would assign the parameter to itself and leave the property at its
        /// default.
        /// </summary>
        public ScriptExecutionChannelReferenceDto(
            TesterTypeDto ControllerType,
            Guid ControllerId,
            string ControllerName,
            Guid ChannelId,
            string ChannelName,
            string ChannelBoardId,
            string ChannelBoardSerialNumber)
        {
            this.ControllerType = ControllerType;
            this.ControllerId = ControllerId;
            this.ControllerName = ControllerName;
            this.ChannelId = ChannelId;
            this.ChannelName = ChannelName;
            this.ChannelBoardId = ChannelBoardId;
            this.ChannelBoardSerialNumber = ChannelBoardSerialNumber;
        }

        #endregion
        #region Properties


        public TesterTypeDto ControllerType
        {
            get; init;
        }
        public Guid ControllerId
        {
            get; init;
        }
        public string ControllerName
        {
            get; init;
        }
        public Guid ChannelId
        {
            get; init;
        }
        public string ChannelName
        {
            get; init;
        }
        /// <summary>
        /// Unlike ChannelId, the board identifier is a string rather than a Guid.
        /// </summary>
        public string ChannelBoardId
        {
            get; init;
        }
        public string ChannelBoardSerialNumber
        {
            get; init;
        }

        #endregion
        #region Methods

        public void Deconstruct(
            out TesterTypeDto ControllerType,
            out Guid ControllerId,
            out string ControllerName,
            out Guid ChannelId,
            out string ChannelName,
            out string ChannelBoardId,
            out string ChannelBoardSerialNumber)
        {
            ControllerType = this.ControllerType;
            ControllerId = this.ControllerId;
            ControllerName = this.ControllerName;
            ChannelId = this.ChannelId;
            ChannelName = this.ChannelName;
            ChannelBoardId = this.ChannelBoardId;
            ChannelBoardSerialNumber = this.ChannelBoardSerialNumber;
        }

        #endregion

    }
}
