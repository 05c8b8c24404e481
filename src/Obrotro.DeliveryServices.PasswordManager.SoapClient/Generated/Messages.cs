// The XML messages the password manager services exchange (namespace http://www.obrotro.com/WSAuth_V1),
// written and read with XmlSerializer.
using System.IO;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.PasswordManager.SoapClient.Generated
{
    public static class WSAuth
    {
        public const string Namespace = "http://www.obrotro.com/WSAuth_V1";

        public static string ToXml(object message)
        {
            var writer = new StringWriter();
            new XmlSerializer(message.GetType()).Serialize(writer, message);
            return writer.ToString();
        }

        public static T FromXml<T>(string xml)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
        }
    }

    public abstract class WSAuthMessage
    {
        public string ToXml()
        {
            return WSAuth.ToXml(this);
        }
    }

    public enum ServiceType
    {
        UnlockingService,
        PasswordResetService,
        KeyRecoveryService,
        EnrollmentService
    }

    [XmlRoot("ServiceVersion", Namespace = WSAuth.Namespace)]
    public class ServiceVersionType : WSAuthMessage
    {
        public ServiceVersionType() { }

        public ServiceVersionType(string product)
        {
            this.product = product;
        }

        [XmlAttribute]
        public string product;
    }

    [XmlRoot("IdentityData", Namespace = WSAuth.Namespace)]
    public class IdentityDataType : WSAuthMessage
    {
        public IdentityDataType() { }

        public IdentityDataType(string userName, string domainName)
        {
            this.userName = userName;
            this.domainName = domainName;
        }

        [XmlAttribute]
        public string userName;

        [XmlAttribute]
        public string domainName;
    }

    [XmlRoot("RequestedServices", Namespace = WSAuth.Namespace)]
    public class RequestedServicesType : WSAuthMessage
    {
        public RequestedServicesType() { }

        public RequestedServicesType(ServiceType[] services)
        {
            this.Service = services;
        }

        [XmlElement("Service")]
        public ServiceType[] Service;
    }

    public class Text
    {
        [XmlAttribute]
        public string langId;

        [XmlText]
        public string Value;
    }

    public class QuestionType
    {
        [XmlAttribute]
        public string id;

        [XmlElement("Text")]
        public Text[] Text;
    }

    [XmlRoot("AuthQuestion", Namespace = WSAuth.Namespace)]
    public class AuthQuestionType
    {
        public static AuthQuestionType FromXml(string xml)
        {
            return WSAuth.FromXml<AuthQuestionType>(xml);
        }

        [XmlAttribute]
        public string versionId;

        [XmlAttribute]
        public int questionCount;

        [XmlAttribute]
        public bool maskAuthAnswers;

        [XmlIgnore]
        public bool maskAuthAnswersSpecified;

        [XmlAttribute]
        public bool confirmAuthAnswers;

        [XmlIgnore]
        public bool confirmAuthAnswersSpecified;

        public QuestionType Question;
    }

    public class AnswerType
    {
        [XmlAttribute]
        public string questionId;

        [XmlAttribute]
        public string langId;

        [XmlText]
        public string Value;
    }

    [XmlRoot("AnswerAuthQuestion", Namespace = WSAuth.Namespace)]
    public class AnswerAuthQuestionType : WSAuthMessage
    {
        [XmlAttribute]
        public string versionId;

        [XmlAttribute]
        public bool requestUKRData;

        [XmlIgnore]
        public bool requestUKRDataSpecified;

        public AnswerType Answer;
    }

    /// <summary>The reply to an answer: the next question, or on completion the key recovery data.</summary>
    [XmlRoot("NextQuestionState", Namespace = WSAuth.Namespace)]
    public class NextQuestionStateType
    {
        public static NextQuestionStateType FromXml(string xml)
        {
            return WSAuth.FromXml<NextQuestionStateType>(xml);
        }

        [XmlAttribute]
        public bool authComplete;

        [XmlIgnore]
        public bool authCompleteSpecified;

        [XmlElement("Question", typeof(QuestionType))]
        [XmlElement("UKRData", typeof(string))]
        public object Item;
    }

    public class Question
    {
        [XmlAttribute]
        public string id;

        [XmlAttribute]
        public string isAnswerCaseSensitive;

        [XmlAttribute]
        public int minAnswerLength;

        [XmlElement("Text")]
        public Text[] Text;
    }

    public class QuestionGroup
    {
        [XmlAttribute]
        public string id;

        [XmlAttribute]
        public int answerCount;

        [XmlElement("Question")]
        public Question[] Question;
    }

    public class EnrollQuestionnaire
    {
        [XmlAttribute]
        public string versionId;

        [XmlAttribute]
        public int answerCount;

        [XmlAttribute]
        public string defaultLangId;

        [XmlAttribute]
        public bool maskEnrollAnswers;

        [XmlAttribute]
        public bool confirmEnrollAnswers;

        [XmlElement("QuestionGroup")]
        public QuestionGroup[] QuestionGroup;
    }

    [XmlRoot(Namespace = WSAuth.Namespace)]
    public class GetQuestionnaireResponse
    {
        public EnrollQuestionnaire EnrollQuestionnaire;
    }

    public class Answer
    {
        [XmlAttribute]
        public string questionId;

        [XmlAttribute]
        public string langId;

        [XmlAttribute]
        public string isKeyRecoveryComponent;

        [XmlAttribute]
        public string isCaseSensitive;

        [XmlText]
        public string Value;
    }

    [XmlRoot(Namespace = WSAuth.Namespace)]
    public class EnrollAnswers
    {
        [XmlAttribute]
        public string versionId;

        [XmlAttribute]
        public string requestUKRData;

        [XmlElement("Answer")]
        public Answer[] Answer;
    }
}
