/*
 * Lists the data keys of a mail return record, grouped by the pkg, job and event prefixes. Values
 * are implicit and start at 0 in declaration order, so inserting a member shifts every later
 * value.
 */
using System;

namespace TaxDeed.Domain.Entities
{
/// <summary>
/// Mail return DataLink Keys
/// </summary>
	[Serializable]
public enum MailReturnField
	{
		pkg_pic,
		pkg_dest_zip,
		pkg_dest_plus4,
		pkg_confirm_status,
		pkg_status_date,
		pkg_confirm_messages,
		pkg_confirm_message_count,
		job_cust_id,
		job_cust_ref,
		job_mailing1,
		job_mailing2,
		job_mailing3,
		job_mailing4,
		job_mailing5,
		job_city,
		job_state,
		job_zip,
		job_report_code1,
		job_report_code2,
		job_report_code3,
		pkg_pod_count,
		event_pic,
		event_efn,
		event_dest_zip,
		event_dest_plus4,
		event_facility_zip,
		event_facility_name,
		event_code,
		event_name,
		event_date,
		event_customer_ref,
		event_dest_country,
		event_recipient,
		event_ori_label,
		event_uom,
		event_weight,
		event_delivery_date,
		event_history
	}
}
