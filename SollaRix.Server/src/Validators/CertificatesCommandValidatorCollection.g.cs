using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Core;
using Autofac.Core.Registration;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Systems.Contract.Certificates;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System.Collections;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SollaRix.Server.Validators
{
	public class CertificatesCommandValidatorCollection 
	{
		private readonly IComponentContext _container;

		public CertificatesCommandValidatorCollection(IComponentContext container)
		{
			this._container = container;
		}
	
		public static Type[] GetRequiredValidatorTypes() => new[] { typeof(ApplyCertificateFromCertificateStoreValidator), typeof(GenerateCertificateValidator), typeof(UploadCertificateValidator) };


		/// <summary>
		/// Validates the instance of the ApplyCertificateFromCertificateStore class.
		/// </summary>
		/// <param name="command">The instance to be validated.</param>
		/// <param name="context">Dynamic context used when resolving the validation if required.</param>
		/// <param name="cancellationToken">A cancellation token using to cancel the operation.</param>
		/// <returns>The result of the validation.</returns>
		public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(SollaRix.Server.Domain.Systems.Contract.Certificates.ApplyCertificateFromCertificateStore command, DynamicValidationContext context, CancellationToken cancellationToken = default)
		{
			var validator = _container.Resolve<ApplyCertificateFromCertificateStoreValidator>();
			
			if(validator is null)
			{
				throw new Exception("Missing validator global::SollaRix.Server.Validators.ApplyCertificateFromCertificateStoreValidator");	
			}
	
			var result = await validator.ValidateAsync(command, context).ConfigureAwait(false);
			
			return result;
		}

		/// <summary>
		/// Validates the instance of the GenerateCertificate class.
		/// </summary>
		/// <param name="command">The instance to be validated.</param>
		/// <param name="context">Dynamic context used when resolving the validation if required.</param>
		/// <param name="cancellationToken">A cancellation token using to cancel the operation.</param>
		/// <returns>The result of the validation.</returns>
		public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(SollaRix.Server.Domain.Systems.Contract.Certificates.GenerateCertificate command, DynamicValidationContext context, CancellationToken cancellationToken = default)
		{
			var validator = _container.Resolve<GenerateCertificateValidator>();
			
			if(validator is null)
			{
				throw new Exception("Missing validator global::SollaRix.Server.Validators.GenerateCertificateValidator");	
			}
	
			var result = await validator.ValidateAsync(command, context).ConfigureAwait(false);
			
			return result;
		}

		/// <summary>
		/// Validates the instance of the UploadCertificate class.
		/// </summary>
		/// <param name="command">The instance to be validated.</param>
		/// <param name="context">Dynamic context used when resolving the validation if required.</param>
		/// <param name="cancellationToken">A cancellation token using to cancel the operation.</param>
		/// <returns>The result of the validation.</returns>
		public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(SollaRix.Server.Domain.Systems.Contract.Certificates.UploadCertificate command, DynamicValidationContext context, CancellationToken cancellationToken = default)
		{
			var validator = _container.Resolve<UploadCertificateValidator>();
			
			if(validator is null)
			{
				throw new Exception("Missing validator global::SollaRix.Server.Validators.UploadCertificateValidator");	
			}
	
			var result = await validator.ValidateAsync(command, context).ConfigureAwait(false);
			
			return result;
		}

						/// <summary>
				/// Validates the instance of the ApplyCertificateFromCertificateStore class.
				/// </summary>
				/// <param name="command">The instance to be validated.</param>
				/// <param name="entities">List of services that was used to generate the command.</param>
				/// <param name="cancellationToken">A cancellation token using to cancel the operation.</param>
				/// <returns>The result of the validation.</returns>
				public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(SollaRix.Server.Domain.Systems.Contract.Certificates.ApplyCertificateFromCertificateStore command, IList<object> entities, CancellationToken cancellationToken = default)
				{
					
					var context = new DynamicValidationContext	
					{
						Entities = entities
					};
					
					var result = await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
					
					return result;
				}

						/// <summary>
				/// Validates the instance of the GenerateCertificate class.
				/// </summary>
				/// <param name="command">The instance to be validated.</param>
				/// <param name="entities">List of services that was used to generate the command.</param>
				/// <param name="cancellationToken">A cancellation token using to cancel the operation.</param>
				/// <returns>The result of the validation.</returns>
				public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(SollaRix.Server.Domain.Systems.Contract.Certificates.GenerateCertificate command, IList<object> entities, CancellationToken cancellationToken = default)
				{
					
					var context = new DynamicValidationContext	
					{
						Entities = entities
					};
					
					var result = await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
					
					return result;
				}

						/// <summary>
				/// Validates the instance of the UploadCertificate class.
				/// </summary>
				/// <param name="command">The instance to be validated.</param>
				/// <param name="entities">List of services that was used to generate the command.</param>
				/// <param name="cancellationToken">A cancellation token using to cancel the operation.</param>
				/// <returns>The result of the validation.</returns>
				public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(SollaRix.Server.Domain.Systems.Contract.Certificates.UploadCertificate command, IList<object> entities, CancellationToken cancellationToken = default)
				{
					
					var context = new DynamicValidationContext	
					{
						Entities = entities
					};
					
					var result = await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
					
					return result;
				}
					}
}
