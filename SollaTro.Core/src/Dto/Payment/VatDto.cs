/*
 * Holds the invoice details form: email, name, address, tax code, note and customer type, each
 * with a focus flag for its input. The constructor fills the inherited ListObj with the four field
 * names. The overridden indexer validates one column per call and records the result in the
 * inherited ErrorCollection.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Enums.User;
using System.Collections.Generic;

namespace SollaTro.Core.Dto.Payment;

public class VatDto: BaseDto
{
    private string _email;
    public string Email { get=> _email;set { _email = value; OnPropertyChanged(nameof(Email)); } }

    private bool _emailFocus;
    public bool EmailFocus { get => _emailFocus; set { _emailFocus = value; OnPropertyChanged(nameof(EmailFocus)); } }

    private string _name;
    public string Name { get => _name; set { _name = value; OnPropertyChanged(nameof(Name)); } }

    /// <summary>
    /// Starts true while the other focus flags start false, so Name is the only field marked
    /// focused at construction.
    /// </summary>
    private bool _nameFocus=true;
    public bool NameFocus { get => _nameFocus; set { _nameFocus = value; OnPropertyChanged(nameof(NameFocus)); } }

    private string _address;
    public string Address { get => _address; set { _address = value; OnPropertyChanged(nameof(Address)); } }

    private bool _addressFocus;
    public bool AddressFocus { get => _addressFocus; set { _addressFocus = value; OnPropertyChanged(nameof(AddressFocus)); } }

    private string _taxCode;
    public string TaxCode { get => _taxCode; set { _taxCode = value; OnPropertyChanged(nameof(TaxCode)); } }

    private bool _taxCodeFocus;
    public bool TaxCodeFocus { get => _taxCodeFocus; set { _taxCodeFocus = value; OnPropertyChanged(nameof(TaxCodeFocus)); } }

    private string _note;
    public string Note { get=>_note;set { _note = value; OnPropertyChanged(nameof(Note)); } }

    private CustomerType _isPersonal;
    public CustomerType IsPersonal { get=>_isPersonal;set { _isPersonal = value; OnPropertyChanged(nameof(IsPersonal)); } }


    /// <summary>
    /// Lists the four validated field names by their property names, which are also the column
    /// names the indexer switches on.
    /// </summary>
    public VatDto()
    {
        ListObj = new List<string>()
        {
            "Email",
            "Name",
            "Address",
            "TaxCode"
        };
    }


    /// <summary>
    /// An error is raised only for an empty string, not for null. A field never set stays null and
    /// shows no error, while one set to "" gets the message. Email and any other column fall
    /// through with an empty result.
    /// </summary>
    public override string this[string columnName]
    {
        get
        {
            var result = string.Empty;
            switch (columnName)
            {
                case "Name":
                    if (Name != null && Name =="")
                        result = "Please enter name";
                    break;
                case "Address":
                    if (Address != null && Address =="")
                        result = "Please enter address";
                    break;
                case "TaxCode":
                    if (TaxCode!=null && TaxCode =="")
                        result = "Please enter tax code";
                    break;
            }

            // Result starts as string.Empty and is never null, so every queried column ends up
            // with an entry. An existing entry is overwritten, so Name going from "" to "A"
            // replaces "Please enter name" with an empty string rather than removing the key.
            if (ErrorCollection.ContainsKey(columnName))
                ErrorCollection[columnName] = result;
            else if (result != null)
                ErrorCollection.Add(columnName, result);
            return result;
        }
    }
}
