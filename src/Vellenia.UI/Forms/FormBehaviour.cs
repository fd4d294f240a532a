/*
 * Base for forms that build a model of type TFormModel from their child controls. Awake maps each
 * child control by its object name, converted with ToUpperCamelCase. On submit, from the button or
 * from Submit, a new model is created. Each public property whose name matches a key is set from
 * that control's Value, and FormSubmitted then receives the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Logging;
using Vellenia.GameCore.DI;
using Vellenia.GameCore.DI.Attributes;
using Vellenia.UI.Extensions;
using Vellenia.UI.Forms.Controls;
using UnityEngine;
using UnityEngine.UI;

namespace Vellenia.UI.Forms
{
    public abstract class FormBehaviour<TFormModel> : MonoBehaviour, IFormBehaviour where TFormModel : class
    {
        private const string FormConfiguration = "Form Configuration";
        
        [Tooltip("Button through which is the form submitted.")]
        public Button SubmitButton;
        
        private IDictionary<string, IFormControl> _inputs;
        private ILogger<IFormBehaviour> _logger;
        private Type _formModelType;

        protected abstract void FormSubmitted(TFormModel model);

        protected virtual void Awake()
        {
            _formModelType = typeof(TFormModel);
            // ToDictionary throws on duplicate keys, so control names must stay distinct after
            // conversion.
            _inputs = GetComponentsInChildren<IFormControl>().ToDictionary(i => i.Name.ToUpperCamelCase(), i => i);
            _logger = GameContext.GetLogger<IFormBehaviour>();
        }
        
        /// <summary>
        /// The listener follows enable state, so a disabled form ignores button clicks, while
        /// Submit still builds and submits the model.
        /// </summary>
        protected virtual void OnEnable()
        {
            SubmitButton.onClick.AddListener(SubmitButtonClick);
        }

        protected virtual void OnDisable()
        {
            SubmitButton.onClick.RemoveListener(SubmitButtonClick);
        }

        private void SubmitButtonClick()
        {
            // Activator.CreateInstance<T> needs a public parameterless constructor on the model
            // type.
            var model = Activator.CreateInstance<TFormModel>();

            foreach (var property in _formModelType.GetProperties())
            {
                // Properties with no matching control keep their default values.
                if (!_inputs.TryGetValue(property.Name, out var control))
                {
                    continue;
                }

                // A type mismatch, such as an int control feeding a string property, throws
                // ArgumentException. It is logged, that property is skipped and the others are
                // still filled.
                try
                {
                    property.SetValue(model, control.Value);
                }
                catch (ArgumentException)
                {
                    _logger.LogError("Value `{Value}` cannot be set to property `{PropertyName}` of type {PropertyType}", control.Value, property.Name, property.PropertyType);
                }
                
            }
            
            FormSubmitted(model);
        }
        
        public void Submit()
        {
            SubmitButtonClick();
        }
    }
}
